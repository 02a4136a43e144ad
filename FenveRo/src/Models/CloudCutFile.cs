using System;

namespace FenveRo.Models
{
    /// <summary>
    /// Represents a cloud cut file with various details.
    /// </summary>
    public class CloudCutFile
    {
        /// <summary>
        /// Gets or sets the cut file ID.
        /// </summary>
        public int? cutfile_id { get; set; }

        /// <summary>
        /// Gets or sets the user ID associated with the cut file.
        /// </summary>
        public int? user_id { get; set; }

        /// <summary>
        /// Gets or sets the application ID associated with the cut file.
        /// </summary>
        public int? app_id { get; set; }

        /// <summary>
        /// Gets or sets the application name associated with the cut file.
        /// </summary>
        public string app_name { get; set; }

        /// <summary>
        /// Gets or sets the name of the user who submitted the cut file.
        /// </summary>
        public string submitted_by { get; set; }

        /// <summary>
        /// Gets or sets the project ID associated with the cut file.
        /// </summary>
        public int? project_id { get; set; }

        /// <summary>
        /// Gets or sets the name of the cut file.
        /// </summary>
        public string cutfile_name { get; set; }

        /// <summary>
        /// Gets or sets the number of parts in the cut file.
        /// </summary>
        public int? partcount { get; set; }

        /// <summary>
        /// Gets or sets the data content of the cut file.
        /// </summary>
        public string filedata { get; set; }

        /// <summary>
        /// Gets or sets the start date of the cut file.
        /// </summary>
        public DateTime? startdate { get; set; }

        /// <summary>
        /// Gets or sets the due date of the cut file.
        /// </summary>
        public DateTime? duedate { get; set; }

        /// <summary>
        /// Gets or sets the timestamp of when the cut file was created or last updated.
        /// </summary>
        public DateTime datestamp { get; set; }

        /// <summary>
        /// Gets or sets the progress associated with the cut file.
        /// </summary>
        public CloudProgress progress { get; set; }
    }

    /// <summary>
    /// Represents a response containing a single cut file.
    /// </summary>
    public class CloudCutFileResponse
    {
        /// <summary>
        /// Gets or sets the message returned by the API.
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// Gets or sets the cloud cut file.
        /// </summary>
        public CloudCutFile cutfile { get; set; }
    }

    /// <summary>
    /// Represents a response containing all cut files.
    /// </summary>
    public class CloudCutFileGetAllResponse
    {
        /// <summary>
        /// Gets or sets the message returned by the API.
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// Gets or sets the array of cloud cut files.
        /// </summary>
        public CloudCutFile[] data { get; set; }
    }

    /// <summary>
    /// Represents a response containing a single cut file retrieved via GET request.
    /// </summary>
    public class CloudCutFileGetResponse
    {
        /// <summary>
        /// Gets or sets the message returned by the API.
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// Gets or sets the cloud cut file data.
        /// </summary>
        public CloudCutFile data { get; set; }
    }

    /// <summary>
    /// Represents a response indicating the deletion of a cut file.
    /// </summary>
    public class CloudCutFileDeleteResponse
    {
        /// <summary>
        /// Gets or sets the message returned by the API.
        /// </summary>
        public string message { get; set; }
    }
}
