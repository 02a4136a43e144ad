using System.Collections.Generic;
using System.Linq;

namespace FenveRo.Models
{
    /// <summary>
    /// Represents a cloud machine within the FenveRo environment.
    /// </summary>
    public class CloudMachine
    {
        /// <summary>
        /// Gets or sets the user ID associated with the cloud machine.
        /// </summary>
        public int user_id { get; set; }

        /// <summary>
        /// Gets or sets the machine ID.
        /// </summary>
        public int machine_id { get; set; }

        /// <summary>
        /// Gets or sets the machine name.
        /// </summary>
        public string machine_name { get; set; }

        /// <summary>
        /// Gets or sets the machine's location.
        /// </summary>
        public string machine_location { get; set; }

        /// <summary>
        /// Gets or sets the count of parts associated with this machine.
        /// </summary>
        public int part_count { get; set; }

        /// <summary>
        /// Gets or sets the last updated timestamp for the machine.
        /// </summary>
        public string last_updated { get; set; }
    }

    /// <summary>
    /// Represents the response containing a list of machines.
    /// </summary>
    public class CloudMachineResponse
    {
        /// <summary>
        /// Gets or sets a message from the API response.
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// Gets or sets the list of machines returned from the API response.
        /// </summary>
        public List<CloudMachine> machines { get; set; }
    }

    /// <summary>
    /// Represents the response for creating a new machine.
    /// </summary>
    public class CloudNewMachineResponse
    {
        /// <summary>
        /// Gets or sets the message from the add new machine request.
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// Gets or sets the new machine details.
        /// </summary>
        public CloudMachine data { get; set; }
    }
}
