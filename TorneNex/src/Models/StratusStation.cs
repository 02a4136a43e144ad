namespace TorneNex.Models
{
    /// <summary>
    /// Represents a station.
    /// </summary>
    public class StratusStation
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
