/*
 * Describes one cut for the JSON and database layers. Each member carries a DbName key, Newtonsoft
 * settings that mostly omit null or default values when writing, DataAnnotations ranges that apply
 * only when validation runs, and NotVisibleForUser or ReadOnlyForUser markers. Alongside the data,
 * static helpers turn a property name or a cut type into resource text, IsAnEndCut decides end-cut
 * status from CutType alone, and ToString joins the name and type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Resources;
using System.Text;
using JSONEnums = SydaNo;

namespace SydaNo
{
    /// <summary>
    /// Common information for all cuts, including unimplemented/unknown information
    /// that we can carry along for future versions that do not yet support it.
    /// NOT ALL PROPERTIES ARE DOCUMENTED AS BEING VISIBLE IN THE UI!
    /// Check the subclasses for properties that are visible in the UI.
    /// For example, the X Y axis offsets usually exist, while we might document that
    /// that in a given version the Y value is unused.
    /// We DO NOT mark them as visible in the community, unless documented.
    /// </summary>
    public class PS_JSON_Cut
    {
        //The prefix used on any field from the Cuts Table.
        public const string CUTTPrefix = "CUTT_";
        //Name of the CutType field in the big database.  Have to address it specially,
        //because it is "General Cut Information", not interspersed with all the
        //cut type custom fields.
        public const string CutType_DBName = "CUTT_CutType";

        /// <summary>
        /// Fetched from the resources on every read. Json.NET does not write static members anyway,
        /// so it never appears in a cut's JSON.
        /// </summary>
        [NotVisibleForUser, ReadOnlyForUser]
        [JsonIgnore]
        public static string TypeDisplayName { get => Resources.PS_JSON_Cut_DisplayName; }

        /// <summary>
        /// A public field, not a property. Json.NET still writes it, but CopyObj walks only
        /// properties, so that helper never copies it. It is also separate from IsAnEndCut, which
        /// derives its answer from CutType and can disagree with this field.
        /// </summary>
        [NotVisibleForUser, ReadOnlyForUser]
        [DbName("IsEndCut")]
        [UnitsConvertRequired(true)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? IsEndCut;

        /// <summary>
        /// For a decimal?, both Ignore settings omit only null. A value of 0 is still written,
        /// because the default of decimal? is null. Range(0, double.MaxValue) is checked only by
        /// DataAnnotations validation and lets null through.
        /// </summary>
        [DbName("BaseDiameter")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Distance)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(0, double.MaxValue)]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal? BaseDiameter { get; set; }

        /// <summary>
        /// Unlike the rotation angles that follow, it has no Range, no UnitsConvertRequired and no
        /// visibility markers.
        /// </summary>
        [DbName("BevelAngle")]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Angle)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? BevelAngle { get; set; }

        /// <summary>
        /// Shares the non-negative Range of the other rotations, so a negative start or end
        /// rotation fails validation while 0 passes.
        /// </summary>
        [DbName("BevelEndRotation")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Angle)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(0, double.MaxValue)]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal? BevelEndRotation { get; set; }

        [DbName("BevelIsFixed")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public Nullable<bool> BevelIsFixed { get; set; }

        [DbName("BevelOffPart")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public Nullable<bool> BevelOffPart { get; set; }

        [DbName("BevelStartRotation")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Angle)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(0, double.MaxValue)]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal? BevelStartRotation { get; set; }

        /// <summary>
        /// Marked for unit conversion and limited to non-negative values, but it has no
        /// MeasureUnitType tag.
        /// </summary>
        [DbName("C_BlendThroughZero")]
        [UnitsConvertRequired(true)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(0, double.MaxValue)]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal? C_BlendThroughZero { get; set; }

        [DbName("ConeHeight")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Distance)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(0, double.MaxValue)]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal? ConeHeight { get; set; }

        /// <summary>
        /// Tagged as a Percentage, like CutStartPercent. Its Range has no upper cap of 100, so 150
        /// still passes validation.
        /// </summary>
        [DbName("CutCompletionPercent")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Percentage)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(0, double.MaxValue)]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal? CutCompletionPercent { get; set; }

        /// <summary>
        /// [Key] marks CutID as the identifying member for DataAnnotations consumers. A null ID is
        /// simply omitted from JSON.
        /// </summary>
        [DbName("CutID")]
        [Key]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CutID { get; set; }

        [DbName("CutName")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CutName { get; set; }

        /// <summary>
        /// Range keeps CutOrder non-negative on validation; null and 0 both pass.
        /// </summary>
        [DbName("CutOrder")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(0, int.MaxValue)]
        public Nullable<int> CutOrder { get; set; }

        [DbName("CutStartPercent")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Percentage)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(0, double.MaxValue)]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal? CutStartPercent { get; set; }

        /// <summary>
        /// StringEnumConverter writes the enum member's name rather than its number, and a null
        /// surface is omitted.
        /// </summary>
        [DbName("CutSurface")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public JSONEnums.enum_CutSurface? CutSurface { get; set; }

        [DbName("CutterComp")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public JSONEnums.enum_CutComp? CutterComp { get; set; }

        //Cut Templates removed, merged TT into cut type
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CutTemplateName { get; set; }

        /// <summary>
        /// This DbName must match CutType_DBName, which other code can use to address the field
        /// directly. Because CutType is a non-nullable enum with DefaultValueHandling.Ignore, a cut
        /// whose type is the enum's zero value is written without CutType, and reading JSON without
        /// CutType gives that zero value back.
        /// </summary>
        [DbName("CUTT_CutType")]
        [NotVisibleForUser, ReadOnlyForUser]
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public JSONEnums.enum_CutType CutType { get; set; }

        [DbName("DihedralOptimize")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public Nullable<bool> DihedralOptimize { get; set; }

        /// <summary>
        /// The property name and DbName differ. JSON uses ElbowSupportCenterLineOffset while the
        /// DbName key is DummyLegCenterLineOffset, so renaming either one leaves the other
        /// unchanged.
        /// </summary>
        [DbName("DummyLegCenterLineOffset")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Distance)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal? ElbowSupportCenterLineOffset { get; set; }

        /// <summary>
        /// One of three DbName keys that carry the CUTTPrefix text, with CutType and
        /// KerfOffsetClockwise. The other members use bare names.
        /// </summary>
        [DbName("CUTT_ExternalSource")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public string ExternalSource { get; set; }

        /// <summary>
        /// The lower bound is 0.0001, so a feed rate of 0 fails validation while 0.0001 passes.
        /// MinFeedRate has no such bound.
        /// </summary>
        [DbName("FeedRate")]
        [UnitsConvertRequired(true)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(0.0001, double.MaxValue)]
        public decimal? FeedRate { get; set; }

        /// <summary>
        /// JsonIgnore keeps the importing notes, and the two decimal temporaries below, out of
        /// JSON, so they exist only on the in-memory object.
        /// </summary>
        [ReadOnlyForUser]
        [JsonIgnore]
        public string ImportingNotes { get; set; }

        [JsonIgnore]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal? ImportingDecimalTemp1 { get; set; }

        [JsonIgnore]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal? ImportingDecimalTemp2 { get; set; }

        /// <summary>
        /// IgnoreAndPopulate omits a null Joint when writing. When reading JSON without a Joint, it
        /// sets the default, which for this reference type is null.
        /// </summary>
        [DbName("Joint")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [NotVisibleForUser, ReadOnlyForUser]
        public PS_JSON_Joint Joint { get; set; }

        /// <summary>
        /// Its DbName carries the CUTT_ prefix, like ExternalSource.
        /// </summary>
        [DbName("CUTT_KerfOffsetClockwise")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public Nullable<bool> KerfOffsetClockwise { get; set; }

        /// <summary>
        /// Written by name through StringEnumConverter; null means not set and is omitted.
        /// </summary>
        [DbName("LeadIn")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public JSONEnums.enum_OnOff? LeadIn { get; set; }

        /// <summary>
        /// The lead-in, lead-out and line-width overrides share the 0.0001 lower bound, so 0 fails
        /// validation. Null, meaning no override, passes.
        /// </summary>
        [DbName("LeadInDistOverride")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Distance)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        [Range(0.0001, double.MaxValue)]
        public decimal? LeadInDistOverride { get; set; }

        [DbName("LeadOutStartDistOverride")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Distance)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        [Range(0.0001, double.MaxValue)]
        public decimal? LeadOutStartDistOverride { get; set; }

        [DbName("LineWidth")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Distance)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        [Range(0.0001, double.MaxValue)]
        public decimal? LineWidth { get; set; }

        /// <summary>
        /// Range(-179, 179) includes both ends, so 179 passes, while 180 or -180 fail validation.
        /// </summary>
        [DbName("Mate1Angle")]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Angle)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(-179, 179)]
        public decimal? Mate1Angle { get; set; }

        /// <summary>
        /// Corner and sweep radii accept 0, while Mate1Diameter below must be at least 0.0001.
        /// </summary>
        [DbName("Mate1CornerRadius")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Distance)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(0, double.MaxValue)]
        public decimal? Mate1CornerRadius { get; set; }

        [DbName("Mate1Diameter")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Distance)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(0.0001, double.MaxValue)]
        public decimal? Mate1Diameter { get; set; }

        /// <summary>
        /// Has no Range, so a negative offset passes validation.
        /// </summary>
        [DbName("Mate1Offset")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Distance)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? Mate1Offset { get; set; }

        [DbName("Mate1SweepRadius")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Distance)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        [Range(0, double.MaxValue)]
        public decimal? Mate1SweepRadius { get; set; }

        /// <summary>
        /// The X width and Y length carry no Range, so any value, including a negative one, passes
        /// validation.
        /// </summary>
        [DbName("Mate1XWidth")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Distance)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal? Mate1XWidth { get; set; }

        [DbName("Mate1YLength")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Distance)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal? Mate1YLength { get; set; }

        //Mate Hole Templates removed, merged MHT into cut type
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public string MateHoleTemplateName { get; set; }

        [DbName("MaxStepsOverride")]
        [UnitsConvertRequired(true)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public Nullable<int> MaxStepsOverride { get; set; }

        //If we're parsing an older version of the file, any meta data that we found and didn't know about.
        [JsonIgnore]
        [NotVisibleForUser, ReadOnlyForUser]
        public object Metadata { get; set; }

        //This is to preserve the model data when using Spatial Guidance!!!!
        [NotVisibleForUser, ReadOnlyForUser]
        public object ModelData { get; set; }

        /// <summary>
        /// Unlike FeedRate, it has no Range, so 0 or a negative value passes validation.
        /// </summary>
        [DbName("MinFeedRate")]
        [UnitsConvertRequired(true)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal? MinFeedRate { get; set; }

        /// <summary>
        /// Has no Range, so any angle passes validation.
        /// </summary>
        [DbName("NegBevelLimit")]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Angle)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? NegBevelLimit { get; set; }

        [DbName("Note")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Note { get; set; }

        /// <summary>
        /// NumTabs and the step overrides below reject a negative count on validation, while 0
        /// passes.
        /// </summary>
        [DbName("NumTabs")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(0, int.MaxValue)]
        public Nullable<int> NumTabs { get; set; }

        [DbName("NumLeadInOutStepsOverride")]
        [NotVisibleForUser, ReadOnlyForUser]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(0, int.MaxValue)]
        public Nullable<int> NumLeadInOutStepsOverride { get; set; }

        [DbName("NumStepsOverride")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        [Range(0, int.MaxValue)]
        public Nullable<int> NumStepsOverride { get; set; }

        /// <summary>
        /// Range(-80, 80) bounds the parallelogram angle on validation, including both ends.
        /// </summary>
        [DbName("ParallelogramAngle")]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Angle)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        [Range(-80, 80)]
        public decimal? ParallelogramAngle { get; set; }

        [DbName("ParallelYDistance")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Nullable<bool> ParallelYDistance { get; set; }

        /// <summary>
        /// Held as a decimal, but its Range ceiling is int.MaxValue. Negative angles fail and 0
        /// passes.
        /// </summary>
        [DbName("PierceAngleOverride")]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Angle)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(0, int.MaxValue)]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal? PierceAngleOverride { get; set; }

        /// <summary>
        /// Has no Range, so a negative gap passes validation.
        /// </summary>
        [DbName("RootGap")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Distance)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? RootGap { get; set; }

        /// <summary>
        /// Limited to -45 through 45, inclusive, on validation.
        /// </summary>
        [DbName("RotAboutYStart")]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Angle)]
        [Range(-45, 45)]
        [NotVisibleForUser, ReadOnlyForUser]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? RotAboutYStart { get; set; }

        [DbName("RotateAround")]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Angle)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        [JsonConverter(typeof(StringEnumConverter))]
        public JSONEnums.enum_CutSurface? RotateAround { get; set; }

        /// <summary>
        /// The JSON key is CutEnd while the DbName key is Salvage. It carries only ReadOnlyForUser,
        /// without NotVisibleForUser.
        /// </summary>
        [DbName("Salvage")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [ReadOnlyForUser]
        [JsonConverter(typeof(StringEnumConverter))]
        public JSONEnums.enum_RightLeft? CutEnd { get; set; }

        [DbName("SizeOnSize")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Nullable<bool> SizeOnSize { get; set; }

        [DbName("SkipCut")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Nullable<bool> SkipCut { get; set; }

        /// <summary>
        /// The smoothing passes, distance and steps have no Range, so negative values pass
        /// validation.
        /// </summary>
        [DbName("SmoothingPasses")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public Nullable<int> SmoothingPasses { get; set; }


        [DbName("SmoothingDist")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal? SmoothingDist { get; set; }

        [DbName("SmoothingSteps")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public Nullable<int> SmoothingSteps { get; set; }

        [DbName("SwitchPathSides")]
        [UnitsConvertRequired(true)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        [Range(0, double.MaxValue)]
        public Nullable<bool> SwitchPathSides { get; set; }

        [DbName("TabLength")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Distance)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        [Range(0, double.MaxValue)]
        public decimal? TabLength { get; set; }

        /// <summary>
        /// The JSON key is Through while the DbName key is ThroughHole.
        /// </summary>
        [DbName("ThroughHole")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public Nullable<bool> Through { get; set; }

        /// <summary>
        /// Shares Mate1Angle's inclusive limit of -179 to 179.
        /// </summary>
        [DbName("Tilt")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Angle)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(-179, 179)]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal? Tilt { get; set; }

        /// <summary>
        /// Like BaseDiameter, it accepts 0 but rejects a negative diameter on validation.
        /// </summary>
        [DbName("TopDiameter")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Distance)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(0, double.MaxValue)]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal? TopDiameter { get; set; }

        /// <summary>
        /// Written by name through StringEnumConverter; a null torch type is omitted.
        /// </summary>
        [DbName("TorchType")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public JSONEnums.enum_TorchType? TorchType { get; set; }

        [DbName("TransitionBevel")]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Angle)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public Nullable<bool> TransitionBevel { get; set; }

        [DbName("UsePierceOverride")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public Nullable<bool> UsePierceOverride { get; set; }

        [DbName("UseTorchFeedrate")]
        [UnitsConvertRequired(true)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        [Range(0, double.MaxValue)]
        public Nullable<bool> UseTorchFeedrate { get; set; }

        [DbName("Verify")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Nullable<bool> Verify { get; set; }

        /// <summary>
        /// Nullable&lt;decimal&gt; is the same type as decimal?, and like the Y-branch angle it has
        /// no Range.
        /// </summary>
        [DbName("XAngleStart")]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Angle)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public Nullable<decimal> XAngleStart { get; set; }

        [DbName("YBranchAngle")]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Angle)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser, ReadOnlyForUser]
        public Nullable<decimal> YBranchAngle { get; set; }

        /// <summary>
        /// DefaultValueHandling.Include makes every cut's JSON carry YStart, even when it is 0, and
        /// NullValueHandling has no effect on a non-nullable member. When CopyObj runs with
        /// SkipBlanksAndNulls, it still copies a 0 here, because "0" is not blank text.
        /// </summary>
        [DbName("YStart")]
        [UnitsConvertRequired(true)]
        [MeasureUnitType(JSONEnums.enum_MeasureUnitType.Distance)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Include)]
        [NotVisibleForUser, ReadOnlyForUser]
        public decimal YStart { get; set; }  //Not sure why it should waste double the memory having it be null, defaulting to 0.

        //G-CODE GOES INTO THE BASE OF THE CUT!!!
        [DbName("GCodes")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [NotVisibleForUser, ReadOnlyForUser]
        public PS_JSON_GCodeStep[] GCodes { get; set; }

        /// <summary>
        /// Looks up a resource named propertyName followed by the NameSuffix_Label text. For
        /// example, with a suffix of "_L", "FeedRate" tries "FeedRate_L".
        /// </summary>
        public static string GetLocalizedPropertyName(string propertyName)
        {
            string suffix = Resources.NameSuffix_Label;
            string s = Resources.ResourceManager.GetString(propertyName + suffix);

            // A missing resource, for which GetString returns null, and a whitespace-only one both
            // fall back to the raw property name, so a non-null name never yields null.
            if (String.IsNullOrWhiteSpace(s))
            {
                s = propertyName;
            }

            return s;
        }

        /// <summary>
        /// Each of the twelve listed cut types maps to its own resource text, and Slit takes the
        /// Cut_Slot_Text entry. Any other value returns null, unlike GetLocalizedPropertyName,
        /// which falls back to the name, so callers must handle null.
        /// </summary>
        public static string GetLocalizedCutType(JSONEnums.enum_CutType cutType)
        {
            switch (cutType)
            {
                case JSONEnums.enum_CutType.Cone:
                    return Resources.Cut_Cone_Text;
                case JSONEnums.enum_CutType.Elbow_Support:
                    return Resources.Cut_ElbowSupport_Text;
                case JSONEnums.enum_CutType.Ellipse:
                    return Resources.Cut_Ellipse_Text;
                case JSONEnums.enum_CutType.G_Code:
                    return Resources.Cut_GCode_Text;
                case JSONEnums.enum_CutType.Hole:
                    return Resources.Cut_Hole_Text;
                case JSONEnums.enum_CutType.Miter:
                    return Resources.Cut_Miter_Text;
                case JSONEnums.enum_CutType.Rectangle:
                    return Resources.Cut_Rectangle_Text;
                case JSONEnums.enum_CutType.Saddle:
                    return Resources.Cut_Saddle_Text;
                case JSONEnums.enum_CutType.Slit:
                    return Resources.Cut_Slot_Text;
                case JSONEnums.enum_CutType.Straight:
                    return Resources.Cut_Straight_Text;
                case JSONEnums.enum_CutType.Y_Branch:
                    return Resources.Cut_YBranch_Text;
                case JSONEnums.enum_CutType.Y_Trunk:
                    return Resources.Cut_YTrunk_Text;
                default:
                    return null;
            }
        }


        #region former things that are going to be "Manually Implemented"
        /// <summary>
        /// True only for Straight, Miter, Saddle, Y_Branch, Y_Trunk and Elbow_Support. Cone,
        /// Ellipse, G_Code, Hole, Rectangle, Slit and any other value give false. It reads only
        /// CutType and never the IsEndCut field.
        /// </summary>
        public bool IsAnEndCut()
        {
            switch (CutType)
            {
                case JSONEnums.enum_CutType.Straight:
                case JSONEnums.enum_CutType.Miter:
                case JSONEnums.enum_CutType.Saddle:
                case JSONEnums.enum_CutType.Y_Branch:
                case JSONEnums.enum_CutType.Y_Trunk:
                case JSONEnums.enum_CutType.Elbow_Support:
                    return true;
                default:
                    return false;
            }
        }
        #endregion


        #region Sort of Necessary things
        /// <summary>
        /// Identifies the cut by its name and type
        /// </summary>
        public override string ToString()
        {
            // A null CutName concatenates as empty. An unnamed Miter cut reads ": (Miter)", and
            // one named "A1" reads "A1: (Miter)".
            return CutName + ": (" + CutType.ToString() + ")";
        }
        #endregion

    }
}
