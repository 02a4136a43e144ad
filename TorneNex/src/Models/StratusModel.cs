using System.Collections.Generic;

namespace TorneNex.Models
{
    /// <summary>
    /// Represents a TorneNex model.
    /// </summary>
    public class StratusModel
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Gets or sets whether the model takes packages.
        /// </summary>
        public bool isFieldOrderz { get; set; }
    }

    /// <summary>
    /// Represents the response containing a list of models.
    /// </summary>
    public class StratusModelResponse
    {
        /// <summary>
        /// Gets or sets the list of models.
        /// </summary>
        public List<StratusModel> data { get; set; }

        /// <summary>
        /// Gets or sets the links to the other pages.
        /// </summary>
        public StratusLinks links { get; set; }
    }
}
