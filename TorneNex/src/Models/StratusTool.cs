namespace TorneNex.Models
{
    /// <summary>
    /// Represents a tool.
    /// </summary>
    public class StratusTool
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
