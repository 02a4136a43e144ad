using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net;
using Newtonsoft.Json.Linq;
using System.Text;
using FenveRo.Models;
using System.Security.Cryptography.X509Certificates;

namespace FenveRo.Helpers
{
    /// <summary>
    /// Utility class for web-related operations.
    /// </summary>
    public class WebUtils
    {
        /// <summary>
        /// Tests if the provided URL is valid and uses the HTTP or HTTPS scheme.
        /// </summary>
        /// <param name="url">The URL to test.</param>
        /// <returns>True if the URL is valid; otherwise, false.</returns>
        public static bool TestURL(string url)
        {
            Uri validatedUri;
            return (Uri.TryCreate(url, UriKind.Absolute, out validatedUri) && (validatedUri.Scheme == Uri.UriSchemeHttp || validatedUri.Scheme == Uri.UriSchemeHttps));
        }

        /// <summary>
        /// Validates if the provided email address is valid.
        /// </summary>
        /// <param name="email">The email address to validate.</param>
        /// <returns>True if the email address is valid; otherwise, false.</returns>
        public static bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Retrieves a web token for authentication using basic authentication headers.
        /// </summary>
        /// <param name="user">The username for authentication.</param>
        /// <param name="pass">The password for authentication.</param>
        /// <param name="message">General message</param>
        /// <returns>An AuthResponse object containing the authentication response.</returns>
        public static AuthResponse GetWebToken(string user, string pass, out string message)
        {
            AuthResponse response = null;
            message = String.Empty;
            try
            {
                WebHeaderCollection headers = GenerateBasicAuthHeader(user, pass);
                {
                    Task.Run(async () =>
                    {
                        var data = await ApiRequestHelper.GetRequest<AuthResponse>(Paths.psAPI_Auth + "/get.php", headers);
                        if (data.Result != null)
                            response = data.Result;
                    }).Wait();
                }  
            }
            catch (Exception ex)
            {
                message = ex.Message;

                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                    message = ex.Message;
                }
            }

            return response;
        }

        /// <summary>
        /// Generates a WebHeaderCollection containing the Basic Authentication header.
        /// </summary>
        /// <param name="email">The email address as the username for authentication.</param>
        /// <param name="password">The password for authentication.</param>
        /// <returns>A WebHeaderCollection containing the Basic Authentication header.</returns>
        static WebHeaderCollection GenerateBasicAuthHeader(string email, string password)
        {
            WebHeaderCollection headers = new WebHeaderCollection();
            string authInfo = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(email + ":" + password));
            headers.Add("Authorization", "Basic " + authInfo);

            return headers;
        }
    }
}
