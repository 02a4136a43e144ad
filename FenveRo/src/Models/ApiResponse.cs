namespace FenveRo.Models
{
    /// <summary>
    /// Represents an API response with a message.
    /// </summary>
    public class ApiResponse
    {
        /// <summary>
        /// Gets or sets the message returned by the API.
        /// </summary>
        public string message { get; set; }
    }
}
