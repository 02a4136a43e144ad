namespace TorneNex.Models
{
    /// <summary>
    /// Represents a package category.
    /// </summary>
    public class StratusPackageCategory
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
