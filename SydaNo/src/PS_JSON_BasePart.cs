/*
 * Holds the members that every exported part shares, each tagged with a DbName key,
 * DataAnnotations limits and Newtonsoft settings. The class is abstract, so it is used only
 * through derived part types. Every member except Units is a reference or nullable type with
 * DefaultValueHandling.Ignore. A member left null is therefore left out of the written JSON, while
 * an explicit false or 0 is still written, because the default of a nullable type is null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;

namespace SydaNo
{
    /// <summary>
    /// The members every exported part shares: cut parts, plates and polygons.
    /// </summary>
    public abstract class PS_JSON_BasePart
    {
        #region Properties

        /// <summary>
        /// Required.Default lets incoming JSON leave the member out, or give it as null, without an
        /// error. MaxLength(255) is checked only when DataAnnotations validation runs; Json.NET
        /// does not enforce it on read or write.
        /// </summary>
        [DbName("Name")]
        [MaxLength(255)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name { get; set; }

        [DbName("PartSpoolID")]
        [MaxLength(255)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string PartSpoolID { get; set; }

        /// <summary>
        /// No PropertyName is given anywhere, so the JSON key is the property name as written.
        /// Renaming a property changes its JSON key but not its DbName string.
        /// </summary>
        [ReadOnlyForUser]
        [DbName("CADImportID")]
        [MaxLength(255)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CADImportID { get; set; }

        /// <summary>
        /// Units is the only member without JsonProperty, so it follows the serializer's own
        /// settings. StringEnumConverter writes the member name instead of the number. As a
        /// non-nullable enum, it keeps the enum's zero value when the JSON has no Units.
        /// </summary>
        [ReadOnlyForUser]
        [JsonConverter(typeof(StringEnumConverter))]
        public enum_Units Units { get; set; }

        /// <summary>
        /// Nullable, so null means not set and is omitted, while an explicit false is still
        /// written. It has no DbName, unlike most members here.
        /// </summary>
        [NotVisibleForUser]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? CreateAsPart { get; set; }

        /// <summary>
        /// Free text rather than an enum, so any string is accepted here.
        /// </summary>
        [DbName("PartType")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string PartType { get; set; }

        /// <summary>
        /// Capped at 255 characters like the identifiers above. The later text members, such as
        /// Notes, Job and the custom fields, have no length cap.
        /// </summary>
        [DbName("NominalSize")]
        [MaxLength(255)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string NominalSize { get; set; }

        [DbName("Notes")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Notes { get; set; }

        [DbName("MaterialType")]
        [MaxLength(255)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string MaterialType { get; set; }

        /// <summary>
        /// Has no DbName, only the ReadOnlyForUser marker.
        /// </summary>
        [ReadOnlyForUser]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ImportedFrom { get; set; }

        [DbName("DesignGroup")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string DesignGroup { get; set; }

        [DbName("Job")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Job { get; set; }

        [DbName("Customer")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Customer { get; set; }

        [DbName("PipeEndPrep")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string PipeEndPrep { get; set; }

        [DbName("EndPrep1")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string EndPrep1 { get; set; }

        [DbName("EndPrep2")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string EndPrep2 { get; set; }

        [DbName("SpoolSheet")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string SpoolSheet { get; set; }

        [DbName("Template")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Template { get; set; }

        /// <summary>
        /// One of five free-form custom fields, each with its own DbName key and each omitted from
        /// JSON when null.
        /// </summary>
        [DbName("CustomField1")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CustomField1 { get; set; }

        [DbName("CustomField2")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CustomField2 { get; set; }

        [DbName("CustomField3")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CustomField3 { get; set; }

        [DbName("CustomField4")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CustomField4 { get; set; }

        [DbName("CustomField5")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CustomField5 { get; set; }

        /// <summary>
        /// Tagged as a Distance measurement, as are the other rod, strut and bent-elbow lengths
        /// below. The decimal itself carries no unit.
        /// </summary>
        [DbName("RodDiameter1")]
        [MeasureUnitType(enum_MeasureUnitType.Distance)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? RodDiameter1 { get; set; }

        [DbName("RodLength1")]
        [MeasureUnitType(enum_MeasureUnitType.Distance)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? RodLength1 { get; set; }

        [DbName("RodDiameter2")]
        [MeasureUnitType(enum_MeasureUnitType.Distance)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? RodDiameter2 { get; set; }

        [DbName("RodLength2")]
        [MeasureUnitType(enum_MeasureUnitType.Distance)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? RodLength2 { get; set; }

        [DbName("StrutSize")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string StrutSize { get; set; }

        [DbName("StrutLength")]
        [MeasureUnitType(enum_MeasureUnitType.Distance)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? StrutLength { get; set; }

        [DbName("ElbowMitered")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? ElbowMitered { get; set; }

        /// <summary>
        /// Range(0, int.MaxValue) rejects a negative segment count on validation. Null passes,
        /// because RangeAttribute treats a null value as valid.
        /// </summary>
        [DbName("ElbowSegments")]
        [Range(0, int.MaxValue)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? ElbowSegments { get; set; }

        /// <summary>
        /// The only member in this class tagged as an Angle; every other measurement here is a
        /// Distance.
        /// </summary>
        [DbName("ElbowAngle")]
        [MeasureUnitType(enum_MeasureUnitType.Angle)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? ElbowAngle { get; set; }

        [DbName("BentElbow")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? BentElbow { get; set; }

        [DbName("BentElbowLength")]
        [MeasureUnitType(enum_MeasureUnitType.Distance)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? BentElbowLength { get; set; }

        #endregion Properties
    }
}
