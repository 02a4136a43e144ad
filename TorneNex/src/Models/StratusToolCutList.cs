namespace TorneNex.Models
{
    /// <summary>
    /// Represents a cut list downloaded for a tool.
    /// </summary>
    public class StratusToolCutList
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public string id { get; set; }
    }
}
