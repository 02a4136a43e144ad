namespace FenveRo.Models
{
    /// <summary>
    /// Represents the payload of a JWT token.
    /// </summary>
    public class JWTPayload
    {
        /// <summary>
        /// Gets or sets the issuer of the token.
        /// </summary>
        public string iss { get; set; }

        /// <summary>
        /// Gets or sets the subject of the token.
        /// </summary>
        public string sub { get; set; }

        /// <summary>
        /// Gets or sets the issued at time of the token.
        /// </summary>
        public int iat { get; set; }

        /// <summary>
        /// Gets or sets the expiration time of the token.
        /// </summary>
        public int exp { get; set; }

        /// <summary>
        /// Gets or sets the name associated with the token.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier for the token.
        /// </summary>
        public string jti { get; set; }
    }
}
