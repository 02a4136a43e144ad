using System.Collections.Generic;

namespace TorneNex.Models
{
    /// <summary>
    /// Represents a TorneNex part.
    /// </summary>
    public class StratusPart
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public string id { get; set; }
    }

    /// <summary>
    /// Represents the response containing a list of parts.
    /// </summary>
    public class StratusPartResponse
    {
        /// <summary>
        /// Gets or sets the list of parts.
        /// </summary>
        public List<StratusPart> data { get; set; }
    }
}
