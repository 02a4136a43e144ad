using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace FenveRo.Helpers
{
    /// <summary>
    /// A helper class for making API requests with support for various HTTP methods.
    /// </summary>
    public class ApiRequestHelper
    {
        /// <summary>
        /// The default content type for requests that get data.
        /// </summary>
        private const string ContentType = "application/x-www-form-urlencoded";

        /// <summary>
        /// The content type for requests that contain Json data.
        /// </summary>
        private const string JSONContentType = "application/json";

        /// <summary>
        /// The default Accept type for requests.
        /// </summary>
        private const string Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
        
        /// <summary>
        /// The default timeout for web requests in seconds.
        /// </summary>
        private const int TimeOut = 30;

        /// <summary>
        /// Makes an asynchronous POST request to the specified endpoint with the given headers and body.
        /// </summary>
        /// <typeparam name="T">The type of the response result.</typeparam>
        /// <param name="endpoint">The API endpoint URL for the request.</param>
        /// <param name="requestBody">The request body to be sent with the POST request.</param>
        /// <param name="headers">Optional headers to be included with the request.</param>
        /// <returns>A task representing the asynchronous operation, containing a Response object with the HTTP status and deserialized result.</returns>
        public static async Task<Response<T>> PostRequest<T>(string endpoint, string requestBody, WebHeaderCollection headers = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(endpoint);
            request.Method = "POST";
            request.Timeout = TimeOut * 1000;

            if (headers != null && headers.Count > 0)
                request.Headers.Add(headers);

            request.ContentType = JSONContentType;
            request.Accept = Accept;

            var data = System.Text.Encoding.UTF8.GetBytes(requestBody);

            request.ContentLength = data.Length;
            using (var stream = request.GetRequestStream())
                await stream.WriteAsync(data, 0, data.Length);
            try
            {
                using (var response = request.GetResponse())
                {
                    using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        T output = JsonConvert.DeserializeObject<T>(reader.ReadToEnd());

                        return new Response<T>
                        {
                            Result = output,
                            Status = HttpStatusCode.OK
                        };
                    }
                }
            }
            catch (WebException ex)
            {
                Response<T> response = new Response<T>()
                {
                    Result = default(T)
                };

                if (ex.Status != WebExceptionStatus.ProtocolError)
                    return response;

                if (!(ex.Response is HttpWebResponse))
                    return response;

                using (var result = ex.Response as HttpWebResponse)
                    response.Status = result.StatusCode;

                return response;
            }
        }

        /// <summary>
        /// Sends a POST request with form data and a file attachment asynchronously to the specified endpoint.
        /// </summary>
        /// <typeparam name="T">The type of the response result.</typeparam>
        /// <param name="endpoint">The API endpoint URL for the request.</param>
        /// <param name="requestBody">The JSON request body to be sent with the POST request.</param>
        /// <param name="filePath">The local path of the file to be uploaded.</param>
        /// <param name="headers">Optional headers to include in the request.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation, containing the response with the deserialized result.</returns>
        /// <exception cref="System.Net.Http.HttpRequestException">Thrown when the HTTP request fails (non-success status code).</exception>
        public static async Task<Response<T>> PostRequest<T>(string endpoint, string requestBody, string filePath, Dictionary<string, string> headers = null)
        {
            var boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");

            using (var client = new System.Net.Http.HttpClient())
            {
                if (headers != null)
                    foreach (var header in headers)
                        client.DefaultRequestHeaders.Add(header.Key, header.Value);

                using (var formData = new System.Net.Http.MultipartFormDataContent(boundary))
                {
                    // Add form fields
                    formData.Add(new System.Net.Http.StringContent(requestBody), "data");

                    // Add file
                    var fileBytes = System.IO.File.ReadAllBytes(filePath);
                    var fileContent = new System.Net.Http.ByteArrayContent(fileBytes);
                    var fileExtention = System.IO.Path.GetExtension(filePath).ToLower();
                    switch (fileExtention)
                    {
                        case ".txt":
                            fileContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("text/plain");
                            break;
                        case ".jpg":
                            fileContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("image/jpeg");
                            break;
                        case ".jpeg":
                            fileContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("image/jpeg");
                            break;
                        case ".png":
                            fileContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("image/png");
                            break;
                        case ".pdf":
                            fileContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/pdf");
                            break;
                    }
                    formData.Add(fileContent, "file", System.IO.Path.GetFileName(filePath));

                    using (var response = await client.PostAsync(endpoint, formData))
                    {
                        response.EnsureSuccessStatusCode();

                        T output = JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
                        return new Response<T>
                        {
                            Result = output,
                            Status = HttpStatusCode.OK
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Makes an asynchronous PUT request to the specified endpoint with the given headers and body.
        /// </summary>
        /// <typeparam name="T">The type of the response result.</typeparam>
        /// <param name="endpoint">The API endpoint URL for the request.</param>
        /// <param name="requestBody">The request body to be sent with the PUT request.</param>
        /// <param name="headers">Optional headers to be included with the request.</param>
        /// <returns>A task representing the asynchronous operation, containing a Response object with the HTTP status and deserialized result.</returns>
        public static async Task<Response<T>> PutRequest<T>(string endpoint, string requestBody, WebHeaderCollection headers = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(endpoint);
            request.Method = "PUT";
            request.Timeout = TimeOut * 1000;

            if (headers != null && headers.Count > 0)
                request.Headers.Add(headers);

            request.ContentType = JSONContentType;
            request.Accept = Accept;

            var data = System.Text.Encoding.UTF8.GetBytes(requestBody);

            request.ContentLength = data.Length;
            using (var stream = request.GetRequestStream())
                await stream.WriteAsync(data, 0, data.Length);
            try
            {
                using (var response = request.GetResponse())
                {
                    using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        T output = JsonConvert.DeserializeObject<T>(reader.ReadToEnd());

                        return new Response<T>
                        {
                            Result = output,
                            Status = HttpStatusCode.OK
                        };
                    }
                }
            }
            catch (WebException ex)
            {
                Response<T> response = new Response<T>()
                {
                    Result = default(T)
                };

                if (ex.Status != WebExceptionStatus.ProtocolError)
                    return response;

                if (!(ex.Response is HttpWebResponse))
                    return response;

                using (var result = ex.Response as HttpWebResponse)
                    response.Status = result.StatusCode;

                return response;
            }
        }

        /// <summary>
        /// Makes an asynchronous PATCH request to the specified endpoint with the given headers and body.
        /// </summary>
        /// <typeparam name="T">The type of the response result.</typeparam>
        /// <param name="endpoint">The API endpoint URL for the request.</param>
        /// <param name="requestBody">The request body to be sent with the PATCH request.</param>
        /// <param name="headers">Optional headers to be included with the request.</param>
        /// <returns>A task representing the asynchronous operation, containing a Response object with the HTTP status and deserialized result.</returns>
        public static async Task<Response<T>> PatchRequest<T>(string endpoint, string requestBody, WebHeaderCollection headers = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(endpoint);
            request.Method = "PATCH";
            request.Timeout = TimeOut * 1000;

            if (headers != null && headers.Count > 0)
                request.Headers.Add(headers);

            request.ContentType = JSONContentType;
            request.Accept = Accept;

            var data = System.Text.Encoding.UTF8.GetBytes(requestBody);

            request.ContentLength = data.Length;
            using (var stream = request.GetRequestStream())
                await stream.WriteAsync(data, 0, data.Length);
            try
            {
                using (var response = request.GetResponse())
                {
                    using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        T output = JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());

                        return new Response<T>
                        {
                            Result = output,
                            Status = HttpStatusCode.OK
                        };
                    }
                }
            }
            catch (WebException ex)
            {
                Response<T> response = new Response<T>()
                {
                    Result = default(T)
                };

                if (ex.Status != WebExceptionStatus.ProtocolError)
                    return response;

                if (!(ex.Response is HttpWebResponse))
                    return response;

                using (var result = ex.Response as HttpWebResponse)
                    response.Status = result.StatusCode;

                return response;
            }
        }
        
        /// <summary>
        /// Makes an asynchronous DELETE request to the specified endpoint.
        /// </summary>
        /// <typeparam name="T">The type of the response result.</typeparam>
        /// <param name="endpoint">The API endpoint URL for the request.</param>
        /// <param name="requestBody">The request body to be sent with the DELETE request.</param>
        /// <param name="headers">Optional headers to be sent with the request.</param>
        /// <returns>A task representing the asynchronous operation, containing a Response object with the HTTP status and deserialized result.</returns>
        public static async Task<Response<T>> DeleteRequest<T>(string endpoint, string requestBody, WebHeaderCollection headers = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(endpoint);
            request.Method = "DELETE";
            request.Timeout = TimeOut * 1000;

            if (headers != null && headers.Count > 0)
                request.Headers.Add(headers);

            request.ContentType = JSONContentType;
            request.Accept = Accept;

            var data = System.Text.Encoding.UTF8.GetBytes(requestBody);

            request.ContentLength = data.Length;
            using (var stream = request.GetRequestStream())
                await stream.WriteAsync(data, 0, data.Length);
            try
            {
                using (var response = request.GetResponse())
                {
                    using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        T output = JsonConvert.DeserializeObject<T>(reader.ReadToEnd());

                        return new Response<T>
                        {
                            Result = output,
                            Status = HttpStatusCode.OK
                        };
                    }
                }
            }
            catch (WebException ex)
            {
                Response<T> response = new Response<T>()
                {
                    Result = default(T)
                };

                if (ex.Status != WebExceptionStatus.ProtocolError)
                    return response;

                if (!(ex.Response is HttpWebResponse))
                    return response;

                using (var result = ex.Response as HttpWebResponse)
                    response.Status = result.StatusCode;

                return response;
            }
        }

        /// <summary>
        /// Makes an asynchronous GET request to the specified endpoint with the given headers and body.
        /// </summary>
        /// <typeparam name="T">The type of the response result.</typeparam>
        /// <param name="endpoint">The API endpoint URL for the request.</param>
        /// <param name="headers">Optional headers to be included with the request.</param>
        /// <returns>A task representing the asynchronous operation, containing a Response object with the HTTP status and deserialized result.</returns>
        public static async Task<Response<T>> GetRequest<T>(string endpoint, WebHeaderCollection headers = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(endpoint);
            request.Method = "GET";
            request.Timeout = TimeOut * 1000;

            if (headers != null && headers.Count > 0)
                request.Headers.Add(headers);

            request.ContentType = ContentType;
            request.Accept = Accept;

            try
            {
                using (var response = request.GetResponse())
                {
                    using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        T output = JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());

                        return new Response<T>
                        {
                            Result = output,
                            Status = HttpStatusCode.OK
                        };
                    }
                }
            }
            catch (WebException ex)
            {
                Response<T> response = new Response<T>()
                {
                    Result = default(T)
                };

                if (ex.Status != WebExceptionStatus.ProtocolError)
                    return response;

                if (!(ex.Response is HttpWebResponse))
                    return response;

                using (var result = ex.Response as HttpWebResponse)
                    response.Status = result.StatusCode;

                return response;
            }
        }

#region Deprecated
        /// <summary>
        /// Represents a token containing access information.
        /// </summary>
        internal class Token
        {
            /// <summary>
            /// Gets or sets the access token.
            /// </summary>
            [JsonProperty("access_token")]
            public string AccessToken { get; set; }

            /// <summary>
            /// Gets or sets the type of the token.
            /// </summary>
            [JsonProperty("token_type")]
            public string TokenType { get; set; }

            /// <summary>
            /// Gets or sets the expiration time of the token in seconds.
            /// </summary>
            [JsonProperty("expires_in")]
            public int ExpiresIn { get; set; }

            /// <summary>
            /// Gets or sets the refresh token.
            /// </summary>
            [JsonProperty("refresh_token")]
            public string RefreshToken { get; set; }
        }

        /// <summary>
        /// Represents an array result with generic data type.
        /// </summary>
        /// <typeparam name="T">The type of data contained in the array.</typeparam>
        public class ArrayResult<T>
        {
            /// <summary>
            /// Gets or sets the array of data.
            /// </summary>
            public T[] Data { get; set; }
        }

        /// <summary>
        /// Represents an object result with generic data type.
        /// </summary>
        /// <typeparam name="T">The type of data contained in the object.</typeparam>
        public class ObjectResult<T>
        {
            /// <summary>
            /// Gets or sets the data object.
            /// </summary>
            public T Data { get; set; }
        }
#endregion

        /// <summary>
        /// Represents a response from an API request.
        /// </summary>
        /// <typeparam name="T">The type of the response result.</typeparam>
        public class Response<T>
        {
            /// <summary>
            /// Gets or sets the HTTP status code of the response.
            /// </summary>
            public HttpStatusCode Status { get; set; }

            /// <summary>
            /// Gets or sets the result of the response.
            /// </summary>
            public T Result { get; set; }
        }
    }
}
