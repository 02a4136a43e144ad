using System.Collections.Generic;
using System.Linq;

namespace FenveRo.Models
{
    /// <summary>
    /// Represents the cloud status information.
    /// </summary>
    public class CloudStatus
    {
        /// <summary>
        /// Gets or sets the status ID.
        /// </summary>
        public int status_id { get; set; }

        /// <summary>
        /// Gets or sets the status name.
        /// </summary>
        public string status_name { get; set; }

        /// <summary>
        /// Gets or sets the user ID associated with the status.
        /// </summary>
        public int user_id { get; set; }

        /// <summary>
        /// Gets or sets the status color.
        /// </summary>
        public string status_color { get; set; }

        /// <summary>
        /// Gets or sets the rollback status ID.
        /// </summary>
        public int rollback_id { get; set; }

        /// <summary>
        /// Gets or sets the list of advance status IDs.
        /// </summary>
        public List<int> advance_status_ids { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the status is cut.
        /// </summary>
        public int cut { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the status is complete.
        /// </summary>
        public int complete { get; set; }
    }

    /// <summary>
    /// Represents the response containing a list of cloud statuses.
    /// </summary>
    public class CloudStatusResponse
    {
        /// <summary>
        /// Gets or sets the message from the API response.
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// Gets or sets the list of cloud statuses returned from the API response.
        /// </summary>
        public List<CloudStatus> statuses { get; set; }
    }
}
