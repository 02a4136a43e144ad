/*
 * Describes a flat plate part for JSON by its start and end points, rotation vector, height and
 * thickness, on top of the shared base-part fields. ToString shows PartSpoolID, or Name when that
 * is null.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media.Media3D;

namespace SydaNo
{
    public class PS_JSON_Plate : PS_JSON_BasePart
    {
        /// <summary>
        /// IgnoreAndPopulate leaves the point out of the output while it is (0,0,0) and fills in
        /// (0,0,0) when the entry is missing on load, and DisallowNull rejects a JSON null; the end
        /// point and rotation follow the same rules.
        /// </summary>
        [JsonProperty(Required = Required.DisallowNull, DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Point3D StartPoint { get; set; }

        [JsonProperty(Required = Required.DisallowNull, DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Point3D EndPoint { get; set; }

        [JsonProperty(Required = Required.DisallowNull, DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Vector3D Rotation { get; set; }

        [ReadOnlyForUser]
        [MeasureUnitType(enum_MeasureUnitType.Distance)]
        [Range(0, double.MaxValue)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal Height { get; set; }

        [ReadOnlyForUser]
        [MeasureUnitType(enum_MeasureUnitType.Distance)]
        [Range(0, double.MaxValue)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal Thickness { get; set; }

        public override string ToString()
        {
            return PartSpoolID ?? Name;
        }
    }
}
