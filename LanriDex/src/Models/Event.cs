/*
 * Data for one usage event; WebAnalytics fills every property except Id and TimeStamp before
 * serializing it to JSON.
 */
using System;

namespace LanriDex.Models
{
    public class Event
    {
        public long Id { get; set; }
        public string DeviceId { get; set; }
        public string IPAddress { get; set; }
        public string Application { get; set; }
        public string Version { get; set; }
        public string Action { get; set; }
        public string Metadata { get; set; }
        public System.DateTime TimeStamp { get; set; }
    }
}
