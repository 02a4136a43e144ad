namespace TorneNex.Models
{
    /// <summary>
    /// Represents the response to a part property update.
    /// </summary>
    public class StratusPartProperty
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public string id { get; set; }
    }
}
