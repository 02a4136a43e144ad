/*
 * Describes one end of a pipe part as a cut that also carries the end's 3D position, an optional
 * hole cut and mate-hole and set-in settings. PS_JSON_Part holds two of these, and its Length and
 * ConvertToUnits read and scale EndPoint.
 */
using System.Windows.Media.Media3D;
using Newtonsoft.Json;
using static SydaNo.PS_JSON_Part;
using System.ComponentModel.DataAnnotations;

namespace SydaNo
{
    /// <summary>
    /// PartEnds are really just cuts, but having a separate Class for PartEnds is helpful to package up stuff like the HoleCut_Info and EndPoint
    /// </summary>
    public class PS_JSON_PartEnd : PS_JSON_Cut
    {
        public const string schemaFileGCode = "Validation Files\\PartEndSchema.jschema";

        [JsonIgnore]
        [NotVisibleForUser]
        [ReadOnlyForUser]
        public static string TypeDisplayName
        {
            get { return Resources.PS_JSON_PartEnd_DisplayName; }
        }

        /// <summary>
        /// DisallowNull rejects a JSON null, and Populate fills in (0,0,0) when the entry is
        /// missing, which sends PS_JSON_Part.Length to its YStart fallback when both ends lack it.
        /// </summary>
        [NotVisibleForUser]
        [ReadOnlyForUser]
        [JsonProperty(Required = Required.DisallowNull, DefaultValueHandling = DefaultValueHandling.Populate)]
        public Point3D EndPoint { get; set; }

        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? CreateMateHole { get; set; }

        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double? TeeSetInDistFromOD { get; set; }

        /// <summary>
        /// Json.NET handles this public field like the properties and leaves it out of the output
        /// while it is null.
        /// </summary>
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public PS_JSON_Cut HoleCut_Info;

        public PS_JSON_PartEnd() : base()
        {
        }
    }
}
