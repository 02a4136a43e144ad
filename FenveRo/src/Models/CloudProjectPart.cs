using System;
using System.Collections.Generic;
using System.Linq;

namespace FenveRo.Models
{
    /// <summary>
    /// Represents a cloud project part, containing details such as part identification, type, 
    /// and project association.
    /// </summary>
    public class CloudProjectPart
    {
        /// <summary>
        /// Gets or sets the unique identifier for the project part.
        /// </summary>
        public int project_part_id { get; set; }

        /// <summary>
        /// Gets or sets the CAD import ID associated with the project part.
        /// </summary>
        public string CADImportID { get; set; }

        /// <summary>
        /// Gets or sets the item code for the project part.
        /// </summary>
        public string item_code { get; set; }

        /// <summary>
        /// Gets or sets the type of the project part (e.g., cut, bend, weld).
        /// </summary>
        public string part_type { get; set; }

        /// <summary>
        /// Gets or sets the project ID to which this part belongs.
        /// </summary>
        public int project_id { get; set; }

        /// <summary>
        /// Gets or sets the cut file ID associated with the project part.
        /// </summary>
        public int cutfile_id { get; set; }

        /// <summary>
        /// Gets or sets the cut status of the project part.
        /// </summary>
        public int cut { get; set; }

        /// <summary>
        /// Gets or sets the completion status of the project part.
        /// </summary>
        public int complete { get; set; }

        /// <summary>
        /// Gets or sets the status of the project part.
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// Gets or sets the status ID of the project part.
        /// </summary>
        public int status_id { get; set; }

        /// <summary>
        /// Gets or sets any comments related to the project part.
        /// </summary>
        public string comment { get; set; }

        /// <summary>
        /// Gets or sets additional part data or specifications.
        /// </summary>
        public string part_data { get; set; }

        /// <summary>
        /// Gets or sets the last updated timestamp for the project part.
        /// </summary>
        public DateTime lastupdated { get; set; }
    }

    /// <summary>
    /// Represents a request object for updating project parts in the cloud.
    /// </summary>
    public class CloudProjectPartRequest
    {
        /// <summary>
        /// Gets or sets the user ID associated with the request.
        /// </summary>
        public int user_id { get; set; }

        /// <summary>
        /// Gets or sets the project ID associated with the parts.
        /// </summary>
        public int project_id { get; set; }

        /// <summary>
        /// Gets or sets the list of project parts to be updated.
        /// </summary>
        public List<CloudProjectPart> project_parts { get; set; }
    }

    /// <summary>
    /// Represents a response object containing a list of project parts from the cloud.
    /// </summary>
    public class CloudProjectPartResponse
    {
        /// <summary>
        /// Gets or sets the response message from the cloud.
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// Gets or sets the list of project parts returned from the cloud.
        /// </summary>
        public List<CloudProjectPart> project_parts { get; set; }
    }

    /// <summary>
    /// Represents a request object for updating a single project part in the cloud.
    /// </summary>
    public class CloudProjectPartUpdateRequest
    {
        /// <summary>
        /// Gets or sets the project ID associated with the part.
        /// </summary>
        public int project_id { get; set; }

        /// <summary>
        /// Gets or sets the CAD import ID associated with the part.
        /// </summary>
        public string CADImportID { get; set; }

        /// <summary>
        /// Gets or sets the completion status of the project part.
        /// </summary>
        public int complete { get; set; }

        /// <summary>
        /// Gets or sets the status of the project part.
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// Gets or sets the status ID of the project part.
        /// </summary>
        public int status_id { get; set; }

        /// <summary>
        /// Gets or sets any comments related to the project part.
        /// </summary>
        public string comment { get; set; }
        
        /// <summary>
        /// Gets or sets the heat number associated with the part.
        /// </summary>
        public string heatnumber { get; set; }
    }
}
