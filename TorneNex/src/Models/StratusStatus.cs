namespace TorneNex.Models
{
    /// <summary>
    /// Represents a tracking log entry.
    /// </summary>
    public class StratusStatus
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public string id { get; set; }
    }
}
