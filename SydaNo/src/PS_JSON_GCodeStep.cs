using Newtonsoft.Json;

namespace SydaNo
{
    /// <summary>
    /// One line of G-Code carried in the base of a cut.
    /// </summary>
    public class PS_JSON_GCodeStep
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string GCode { get; set; }
    }
}
