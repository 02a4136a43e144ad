using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace TorneNex.Models
{
    /// <summary>
    /// Groups the part lists read for tools and models.
    /// </summary>
    public class StratusToolPartList
    {
        /// <summary>
        /// Represents the response containing a sample of a model's parts.
        /// </summary>
        public class StratusSamplePartListResponse
        {
            /// <summary>
            /// Gets or sets the list of parts.
            /// </summary>
            public List<JObject> data { get; set; }
        }
    }
}
