namespace TorneNex.Models
{
    /// <summary>
    /// Represents a file attached to a package.
    /// </summary>
    public class StratusPackageAttachment
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string name { get; set; }
    }
}
