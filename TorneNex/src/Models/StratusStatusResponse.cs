namespace TorneNex.Models
{
    /// <summary>
    /// Represents the response to a tracking status update.
    /// </summary>
    public class StratusStatusResponse
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public string id { get; set; }
    }
}
