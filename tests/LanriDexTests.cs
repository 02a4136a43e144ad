/*
 * Checks that AnalyticsController.WebAnalytics posts an event with all its fields to the EventAPI
 * address. When nothing answers, it writes an error line to the trace log, and the call returns
 * normally.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using FileLogger;
using LanriDex;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZenbeRia.Tests
{
    public class LanriDexTests
    {
        public LanriDexTests()
        {
            // No outside address in tests: the address lookup fails at once and the loopback address is used.
            AnalyticsController.ExternalIpAPI = "http://127.0.0.1:1/";
        }

        [Fact]
        public void TheEventArrivesWithItsFields()
        {
            // The server is seeded with a credential pair for its events store. Reading events
            // back needs Basic authentication with that same pair.
            using (var server = new WebServer(JObject.Parse("{ 'events': { 'user': '<USERNAME>', 'password': '<PASSWORD>' } }")))
            {
                AnalyticsController.EventAPI = server.Root + "/api/event";
                AnalyticsController.WebAnalytics("device-1", "ZenbeRia Connect for Tekla", "1.2.3.4", "Settings Dialog Opened", "{\"a\":1}");

                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("<USERNAME>:<PASSWORD>"));
                    // Single requires that exactly one event was stored by the call above.
                    JObject evt = (JObject)JArray.Parse(client.DownloadString(server.Root + "/api/event")).Single();
                    Assert.Equal("device-1", (string)evt["DeviceId"]);
                    Assert.Equal("127.0.0.1", (string)evt["IPAddress"]);
                    Assert.Equal("ZenbeRia Connect for Tekla", (string)evt["Application"]);
                    Assert.Equal("1.2.3.4", (string)evt["Version"]);
                    Assert.Equal("Settings Dialog Opened", (string)evt["Action"]);
                    Assert.Equal("{\"a\":1}", (string)evt["Metadata"]);
                }
            }
        }

        [Fact]
        public void WithNoServerTheFailureIsLogged()
        {
            // A fresh folder for each run means the log holds only this test's lines.
            string log = Path.Combine(TestEnvironment.NewFolder("analytics"), "trace.txt");
            TraceLog.FileName = log;
            TraceLog.LogLevel = FileLog.LoggingLevel.DEBUG;
            // Nothing listens on loopback port 1, so the post fails at once.
            AnalyticsController.EventAPI = "http://127.0.0.1:1/api/event";

            AnalyticsController.WebAnalytics("device-1", "ZenbeRia", "1.0", "Application Opened", "");
            // Flushing first makes buffered trace lines reach the file before it is read.
            TraceLog.Flush();

            Assert.Contains("Error reporting to ZenbeRia Analytics", File.ReadAllText(log));
        }
    }
}
