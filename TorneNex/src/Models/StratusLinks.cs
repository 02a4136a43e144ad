namespace TorneNex.Models
{
    /// <summary>
    /// Represents the links of a paged response.
    /// </summary>
    public class StratusLinks
    {
        /// <summary>
        /// Gets or sets the link to the next page.
        /// </summary>
        public string next { get; set; }
    }
}
