namespace TorneNex.Models
{
    /// <summary>
    /// Represents a message in a tool's queue.
    /// </summary>
    public class StratusToolMessage
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public string id { get; set; }
    }
}
