using System.Resources;
using System.Windows.Media.Media3D;

namespace SydaNo
{
    using System.ComponentModel.DataAnnotations;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    // This class is the one that's passed to PipeSim.exe


    public class PS_JSON_Joint
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, Required = Required.Default)]
        [MaxLength(255)]
        public string MateCADImportID
        {
            get;
            set;
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, Required = Required.Default)]
        [MaxLength(255)]
        public string Name
        {
            get;
            set;
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, Required = Required.Default)]
        [MaxLength(6)]
        public string ItemCode
        {
            get;
            set;
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, Required = Required.Default)]
        [MaxLength(255)]
        public string MaterialType
        {
            get;
            set;
        }

        // Drilled from ISpool. Database Title is "ISPOOL_SCHED"
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, Required = Required.Default)]
        [MaxLength(255)]
        public string PipeSchedule
        {
            get;
            set;
        }

        [JsonConverter(typeof(StringEnumConverter))]
        [ReadOnlyForUser]
        public enum_Units Units
        {
            get;
            set;
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, Required = Required.Default)]
        [MaxLength(255)]
        public string SpoolSheet
        {
            get;
            set;
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, Required = Required.Default)]
        [MaxLength(255)]
        public string Job
        {
            get;
            set;
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, Required = Required.Default)]
        [MaxLength(255)]
        public string Template
        {
            get;
            set;
        }


        [MeasureUnitType(enum_MeasureUnitType.Distance)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, Required = Required.Default)]
        [Range(0, double.MaxValue)]
        public decimal? Diameter
        {
            get;
            set;
        }

        // When the bevel angle is null it implies we're to refer to the piping code to determine this value
        // Works for in a incoming geometry file - dtermines the preperation process for the joint (end)
        [MeasureUnitType(enum_MeasureUnitType.Angle)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, Required = Required.Default)]
        public decimal? BevelAngle
        {
            get;
            set;
        }


        // f joint is null we determine the type from the MedateAbbrv.JointType field.
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, Required = Required.Default)]
        [JsonConverter(typeof(StringEnumConverter))]
        public enum_JointType? JointType
        {
            get;
            set;
        }

        // You must pass a value in both cases. PipeSim doesn't no how to download piping code properties (mateabbrv etc) to determine things like Bevel angle
        // These points maybe changed (see below) which may then require PipeSim to re-figure the bevel angle if tagged as null
        // Direction for points shouldn't be affected from the viewport because the DTO is cloned, edited viaweport3d and passed back to PipeSim, in which case
        // the original DTO points for the parent "joint" are still prserved 
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, Required = Required.DisallowNull)]
        public Point3D EndPoint1 { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, Required = Required.DisallowNull)]
        public Point3D EndPoint2 { get; set; }

        public static string GetLocalizedPropertyName(string propertyName)
        {
            string localizedName = Resources.ResourceManager.GetString(propertyName + Resources.NameSuffix_Label);
            if (string.IsNullOrWhiteSpace(localizedName))
            {
                localizedName = propertyName;
            }
            
            return localizedName;
        }
    }
}
