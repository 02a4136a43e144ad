using System.Linq;

namespace FenveRo.Models
{
    /// <summary>
    /// Represents the request payload for authentication.
    /// </summary>
    internal class AuthRequest
    {
        /// <summary>
        /// Gets or sets the username of the user.
        /// </summary>
        public string user { get; set; }

        /// <summary>
        /// Gets or sets the password of the user.
        /// </summary>
        public string password { get; set; }
    }

    /// <summary>
    /// Represents the authentication response containing a message and a JWT token.
    /// </summary>
    public class AuthResponse
    {
        /// <summary>
        /// Gets or sets the message returned from the authentication process.
        /// </summary>
        public string message { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the JSON Web Token (JWT) for authentication.
        /// </summary>
        public string jwt { get; set; } = string.Empty;
    }
}
