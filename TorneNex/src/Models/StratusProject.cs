using System.Collections.Generic;

namespace TorneNex.Models
{
    /// <summary>
    /// Represents a TorneNex project.
    /// </summary>
    public class StratusProject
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
    /// Represents the response containing a list of projects.
    /// </summary>
    public class StratusProjectResponse
    {
        /// <summary>
        /// Gets or sets the list of projects.
        /// </summary>
        public List<StratusProject> data { get; set; }

        /// <summary>
        /// Gets or sets the links to the other pages.
        /// </summary>
        public StratusLinks links { get; set; }
    }
}
