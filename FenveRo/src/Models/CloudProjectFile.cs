using System;
using System.Collections.Generic;

namespace FenveRo.Models
{
    /// <summary>
    /// Represents a project file within the FenveRo environment.
    /// </summary>
    public class CloudProjectFile
    {
        /// <summary>
        /// Gets or sets the user ID associated with the project.
        /// </summary>
        public int? user_id { get; set; }

        /// <summary>
        /// Gets or sets the project file ID.
        /// </summary>
        public int? project_file_id { get; set; }

        /// <summary>
        /// Gets or sets the project file name.
        /// </summary>
        public string project_file_name { get; set; }

        /// <summary>
        /// Gets or sets the project file spool.
        /// </summary>
        public string project_file_spool { get; set; }

        /// <summary>
        /// Gets or sets the project ID.
        /// </summary>
        public int? project_id { get; set; }

        /// <summary>
        /// Gets or sets the cut file ID.
        /// </summary>
        public int? cutfile_id { get; set; }

        /// <summary>
        /// Gets or sets the last updated timestamp for the project file.
        /// </summary>
        public DateTime lastupdated { get; set; }

        /// <summary>
        /// Gets or sets the file data content of the project file.
        /// </summary>
        public string file_data { get; set; }
        
        /// <summary>
        /// Gets or sets the thumbnail data for the project file.
        /// </summary>
        public string thumbnail_data { get; set; }
    }

    /// <summary>
    /// Represents the response containing a list of project files.
    /// </summary>
    public class CloudProjectFileResponse
    {
        /// <summary>
        /// Gets or sets the message returned by the API.
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// Gets or sets the list of cloud project files.
        /// </summary>
        public List<CloudProjectFile> project_files { get; set; }
    }
}
