/*
 * Reports a usage event by posting it as JSON to a configurable HTTP endpoint. WebAnalytics fills
 * an Event with the caller's values plus the machine's public IP, which GetIPAddress fetches
 * synchronously and replaces with loopback on failure. The post carries a Basic Authorization
 * header built from GetUserName and GetPassword. Send failures are logged and never reach the
 * caller.
 */
using LanriDex.Models;
using System;
using System.Net;
using System.Net.Http;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace LanriDex
{
    public static class AnalyticsController
    {
        /// <summary>
        /// Both endpoints are settable at run time and are read on each call, so a change applies
        /// to the next event.
        /// </summary>
        public static string EventAPI { get; set; } = "https://events.example/api/event";

        public static string ExternalIpAPI { get; set; } = "http://icanhazip.com";

        private static string GetUserName()
        {
            return "<USERNAME>";
        }

        private static string GetPassword()
        {
            return "<PASSWORD>";
        }
        /// <summary>
        /// Returns null instead of throwing when the request fails or the body is not a valid
        /// address; Trim strips surrounding whitespace, such as a trailing line break, before
        /// parsing.
        /// </summary>
        public static async Task<IPAddress> GetExternalIpAddress()
        {
            try
            {
                string externalIpString;
                using (var httpClient = new HttpClient())
                    externalIpString = (await httpClient.GetStringAsync(ExternalIpAPI))
                        .Replace("\\r\\n", "")
                        .Replace("\\n", "")
                        .Trim();

                if (!IPAddress.TryParse(externalIpString, out IPAddress ipAddress))
                {
                    return null;
                }

                return ipAddress;
            }
            catch
            {
                return null;
            }
        }

        public static string GetIPAddress()
        {
            try
            {
                var task = GetExternalIpAddress();
                task.Wait();
                var ip = task.Result ?? IPAddress.Loopback;
                return ip.ToString();
            }
            catch (Exception)
            {
                return IPAddress.Loopback.ToString();
            }
        }

        public static void WebAnalytics(string deviceId, string software, string version, string action, string metadata)
        {
            // Id and TimeStamp are left unset, so they serialize as 0 and DateTime.MinValue.
            var evt = new Event();
            evt.DeviceId = deviceId;
            evt.IPAddress = GetIPAddress();
            evt.Application = software;
            evt.Version = version;
            evt.Action = action;
            evt.Metadata = metadata;
            // ASCIIEncoding turns any character above 127 into '?', so non-ASCII metadata is sent
            // altered.
            var encoding = new ASCIIEncoding();
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(evt);
            var data = encoding.GetBytes(json);

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(EventAPI);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.ContentLength = data.Length;
                // Timeout is in milliseconds: 10 * 1000 gives ten seconds.
                request.Timeout = 10 * 1000;
                // The credential is the Base64 of "user:password" under Encoding.Default.
                request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.Default.GetBytes(GetUserName() + ":" + GetPassword()));

                using (var stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);

                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    // The body is read only to complete the exchange; its content is discarded.
                    reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                FileLogger.TraceLog.Error("Error reporting to ZenbeRia Analytics " + ex.Message, ex);
            }
        }
    }
}
