using System.Collections.Generic;

namespace FenveRo.Models
{
    /// <summary>
    /// Represents a cloud account with user details.
    /// </summary>
    public class CloudAccount
    {
        /// <summary>
        /// Gets or sets the user ID of the account.
        /// </summary>
        public int user_id { get; set; }

        /// <summary>
        /// Gets or sets the display name of the user.
        /// </summary>
        public string display_name { get; set; }

        /// <summary>
        /// Gets or sets the email address of the user.
        /// </summary>
        public string user_email { get; set; }

        /// <summary>
        /// Gets or sets the role of the user in the cloud account.
        /// </summary>
        public string user_role { get; set; }
    }

    /// <summary>
    /// Represents a response containing cloud account information.
    /// </summary>
    public class CloudAccountResponse
    {
        /// <summary>
        /// Gets or sets the message returned by the API.
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// Gets or sets the list of cloud accounts.
        /// </summary>
        public List<CloudAccount> accounts { get; set; }
    }
}
