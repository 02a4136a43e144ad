using SydaNo;
using System.Collections.Generic;

namespace ZenbeRia.Models
{
    /// <summary>
    /// The cut parts of one size and material, written into a .psvr file for TorneNex.
    /// </summary>
    public class SeparatedCutList
    {
        public StratusMetadata metadata { get; set; }
        public List<PS_JSON_Part> parts { get; set; }
        public string data { get; set; }
    }
}
