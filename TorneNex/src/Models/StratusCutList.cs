using System.Collections.Generic;

namespace TorneNex.Models
{
    /// <summary>
    /// Represents a TorneNex cut list.
    /// </summary>
    public class StratusCutList
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public string id { get; set; }
    }

    /// <summary>
    /// Represents the response containing a list of cut lists.
    /// </summary>
    public class StratusCutListResponse
    {
        /// <summary>
        /// Gets or sets the list of cut lists.
        /// </summary>
        public List<StratusCutList> data { get; set; }
    }
}
