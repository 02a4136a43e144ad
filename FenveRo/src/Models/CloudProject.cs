using System.Collections.Generic;
using System.Linq;

namespace FenveRo.Models
{
    /// <summary>
    /// Represents a cloud project.
    /// </summary>
    public class CloudProject
    {
        /// <summary>
        /// Gets or sets the user ID associated with the project.
        /// </summary>
        public int user_id { get; set; }

        /// <summary>
        /// Gets or sets the project ID.
        /// </summary>
        public int project_id { get; set; }

        /// <summary>
        /// Gets or sets the project name.
        /// </summary>
        public string project_name { get; set; }

        /// <summary>
        /// Gets or sets the project location.
        /// </summary>
        public string project_location { get; set; }

        /// <summary>
        /// Gets or sets the project progress details.
        /// </summary>
        public CloudProgress progress { get; set; }
    }

    /// <summary>
    /// Represents the response containing a list of projects.
    /// </summary>
    public class CloudProjectResponse
    {
        /// <summary>
        /// Gets or sets the message from the API response.
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// Gets or sets the list of projects returned from the API response.
        /// </summary>
        public List<CloudProject> projects { get; set; }
    }

    /// <summary>
    /// Represents the response for a new project.
    /// </summary>
    public class CloudNewProjectResponse
    {
        /// <summary>
        /// Gets or sets the message from the API response.
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// Gets or sets the new project details.
        /// </summary>
        public CloudProject data { get; set; }
    }
}
