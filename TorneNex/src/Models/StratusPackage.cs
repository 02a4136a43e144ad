using System.Collections.Generic;

namespace TorneNex.Models
{
    /// <summary>
    /// Represents a TorneNex package.
    /// </summary>
    public class StratusPackage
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

    /// <summary>
    /// Represents the response containing a list of packages.
    /// </summary>
    public class StratusPackageResponse
    {
        /// <summary>
        /// Gets or sets the list of packages.
        /// </summary>
        public List<StratusPackage> data { get; set; }

        /// <summary>
        /// Gets or sets the links to the other pages.
        /// </summary>
        public StratusLinks links { get; set; }
    }
}
