/*
 * Sends a named action and optional metadata, tagged with a device id and this assembly's version,
 * without blocking the caller, who cannot await this async void method.
 */
using DeviceId;
using LanriDex;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace ZenbeRia.Controllers
{
    internal class AnalyticsController
    {
        internal static async void SubmitAnalytics(string action, string metadata = "")
        {
            // The device id and version are read on the caller's thread; only the web call moves
            // to the thread pool.
            var deviceId = new DeviceId.DeviceIdBuilder().AddMachineName().AddMacAddress(false, false).ToString();
            var software = "ZenbeRia Connect for Tekla";
            var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            await Task.Run(() =>
            {
                LanriDex.AnalyticsController.WebAnalytics(deviceId, software, version, action, metadata);
            });
        }
    }
}
