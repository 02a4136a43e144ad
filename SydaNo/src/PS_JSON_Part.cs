/*
 * Holds one pipe part as Json.NET reads and writes it: its diameter, wall, seam angle, two end
 * cuts and a list of cuts along its length. LoadPS_JSON turns a JSON array into a list of parts,
 * and WritePS_JSON writes a list back as indented text. Length is worked out on first read from
 * the end points, or else from the spread of the end cuts' YStart values, and cached in _length.
 * ConvertToUnits sets Units first and then scales each length field, so convertTo reads the new
 * Units when it picks its factor.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;

namespace SydaNo
{
    public class PS_JSON_Part : PS_JSON_BasePart
    {
        const string schemaFile = "Validation Files\\PartsSchema.jschema";

        public PS_JSON_Part()
        {
        }

        #region Properties

        /// <summary>
        /// DefaultValueHandling.Ignore leaves a property out of the written JSON while it holds its
        /// default, here null; the other properties marked this way behave the same.
        /// </summary>
        [DbName("CutTimeMinutes")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [ReadOnlyForUser]
        public decimal? CutTimeMinutes { get; set; }

        [ReadOnlyForUser]
        [DbName("CutDate")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? CutDate { get; set; }

        [DbName("LabelTemplateName")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string LabelTemplateName { get; set; }

        /// <summary>
        /// Cached length in which 0 means not yet worked out, so the getter keeps recalculating
        /// while it stays 0; ConvertToUnits scales it in place.
        /// </summary>
        decimal _length;
        [MeasureUnitType(enum_MeasureUnitType.Distance)]
        [ReadOnlyForUser]
        public decimal Length
        {
            get
            {
                // An explicitly set length of 0 is also recalculated here on the next read.
                if (_length == 0)
                {
                    // This is the straight-line distance between the end points, e.g. ends at
                    // (0,0,0) and (0,0,120) give 120.
                    _length = Convert.ToDecimal((PartEnd2.EndPoint - PartEnd1.EndPoint).Length);
                    // Rounds to 3 places in inches and 2 otherwise, e.g. 120.12345 inches becomes
                    // 120.123.
                    _length = Math.Round(_length, Units == enum_Units.inch ? 3 : 2);

                    // The end points coincide, as they do when both keep their default (0,0,0), so
                    // the length is taken from the end cuts instead.
                    if (_length == 0)
                    {
                        if (Cuts != null)
                        {
                            IEnumerable<PS_JSON_Cut> endCuts = from x in Cuts where x.IsAnEndCut() select x;
                            // At least two end cuts are needed, and the length is the gap between
                            // the smallest and largest YStart, e.g. YStarts 2, 50 and 38 give 48;
                            // this value is not rounded.
                            if (endCuts != null && endCuts.Count() > 1)
                            {
                                decimal minStart = endCuts.Min(x => x.YStart);
                                decimal maxStart = endCuts.Max(x => x.YStart);
                                _length = maxStart - minStart;
                            }
                        }
                    }
                }

                return _length;
            }
            set => _length = value;
        }

        [DbName("LockPartSeamOnPipeSeam")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool LockPartSeamOnPipeSeam { get; set; }

        [DbName("ManualCutOrder")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool ManualCutOrder { get; set; }

        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [Range(0, int.MaxValue)]
        public int? NumScheduledParts { get; set; }

        [ReadOnlyForUser]
        [DbName("OuterDiameter")]
        [MeasureUnitType(enum_MeasureUnitType.Distance)]
        [Range(0, double.MaxValue)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal OuterDiameter { get; set; }

        /// <summary>
        /// JsonIgnore keeps PartID out of the JSON, so parts built by LoadPS_JSON keep 0 here; the
        /// range also admits -1.
        /// </summary>
        [DbName("PartID")]
        [Range(-1, (double)long.MaxValue)]
        [JsonIgnore]
        [ReadOnlyForUser]
        public long PartID { get; set; }

        [DbName("Priority")]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? Priority { get; set; }



        [JsonIgnore]
        public virtual string Schedule { get; set; }



        [DbName("SeamAng")]
        [MeasureUnitType(enum_MeasureUnitType.Angle)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? SeamAng { get; set; }



        [ReadOnlyForUser]
        [DbName("WallThickness")]
        [MeasureUnitType(enum_MeasureUnitType.Distance)]
        [Range(0, double.MaxValue)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal WallThickness { get; set; }

        [NotVisibleForUser]
        [ReadOnlyForUser]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? IsSetIn { get; set; }

        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [NotVisibleForUser]
        [ReadOnlyForUser]
        public List<PS_JSON_Cut> Cuts { get; set; } = new List<PS_JSON_Cut>();

        /// <summary>
        /// Both ends start as empty objects, so the Length getter and ConvertToUnits can read
        /// EndPoint on a new part.
        /// </summary>
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser]
        [ReadOnlyForUser]
        public PS_JSON_PartEnd PartEnd1 { get; set; } = new PS_JSON_PartEnd();

        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [NotVisibleForUser]
        [ReadOnlyForUser]
        public PS_JSON_PartEnd PartEnd2 { get; set; } = new PS_JSON_PartEnd();
        #endregion Properties

        #region Methods


        /// <summary>
        /// Returns the deserialized list, an empty list when the text is not readable JSON, or null
        /// for any other exception. In both failing cases errors gets a newline followed by a
        /// message, and sourceName appears only in the second message.
        /// </summary>
        public static List<PS_JSON_Part> LoadPS_JSON(string sourceName, string jPartsStr, out string errors)
        {
            errors = string.Empty;
            try
            {
                List<PS_JSON_Part> ps = JsonConvert.DeserializeObject<List<PS_JSON_Part>>(jPartsStr);
                return ps;
            }
            catch (JsonReaderException)
            {
                // Malformed text yields an empty list rather than null, so callers can tell it
                // apart from the other failures.
                errors = errors + Environment.NewLine + Resources.IncorrectFileFormat_Message;
                return new List<PS_JSON_Part>();
            }
            catch (Exception e)
            {
                errors = errors + Environment.NewLine + string.Format(Resources.PartSchemaValidationFailure_Error, sourceName, e.Message);
            }
            return null;
        }

        /// <summary>
        /// Replaces the file's contents with indented JSON of the list and returns true. Any
        /// exception during serializing or writing returns false and puts the message in errors.
        /// </summary>
        public static bool WritePS_JSON(string filePath, List<PS_JSON_Part> jParts, out string errors)
        {
            errors = string.Empty;
            try
            {
                // serialize JSON directly to a file
                string jstr = JsonConvert.SerializeObject(jParts, Formatting.Indented);
                File.WriteAllText(filePath, jstr);
                return true;
            }
            catch (Exception e)
            {
                errors = Resources.PartValidationFailure_Error + e.Message;
            }
            return false;
        }


        /// <summary>
        /// For callers that need only the distance; the extreme values are thrown away.
        /// </summary>
        public static decimal GetDistBetweenExtremeYstarts(List<PS_JSON_Cut> cuts)
        {
            return GetDistBetweenExtremeYstarts(cuts, out decimal l, out decimal u);
        }

        /// <summary>
        /// Scans every cut's YStart once, e.g. YStarts 10, 4 and 25 give least 4, most 25 and a
        /// result of 21. With a null list or fewer than two cuts it returns 0, leaving least at
        /// decimal.MaxValue and most at decimal.MinValue.
        /// </summary>
        public static decimal GetDistBetweenExtremeYstarts(List<PS_JSON_Cut> cuts, out decimal least, out decimal most)
        {
            most = decimal.MinValue;
            least = decimal.MaxValue;

            if (cuts == null || cuts.Count() < 2)
                return 0;

            foreach (PS_JSON_Cut cut in cuts)
            {
                if (cut.YStart < least) least = cut.YStart;
                if (cut.YStart > most) most = cut.YStart;
            }

            return most - least;
        }

        public void AddCut(PS_JSON_Cut jcut)
        {
            Cuts.Add(jcut);
        }

        public void AddCuts(List<PS_JSON_Cut> jcuts)
        {
            Cuts.AddRange(jcuts);
        }

        /// <summary>
        /// Formats as CADImportID followed by Name in parentheses, e.g. an ID of 12 and a name P1
        /// give "12 (P1)".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} ({1})", CADImportID, Name);
        }

        public void ConvertToUnits(enum_Units units)
        {
            if (units == Units)
                return;

            if (units == enum_Units.unknown)
            {
                throw new NotImplementedException("Unit type '" + units.ToString() + "' not supported");
            }

            // Units must change before the conversions below, because convertTo picks its factor
            // from the new value: switching to mm multiplies by 25.4, and switching to inch
            // divides by 25.4.
            Units = units;

            // do conversions ;
            OuterDiameter = convertTo(OuterDiameter);
            WallThickness = convertTo(WallThickness);
            // A cache of 0 stays 0 and is recalculated from the already scaled end points on the
            // next read.
            _length = convertTo(_length);
            // The point is scaled as a vector from the origin by the one-unit factor, e.g.
            // (0,0,10) inches becomes (0,0,254) mm.
            PartEnd1.EndPoint = (Point3D)((Vector3D)PartEnd1.EndPoint * (double)convertTo(1m));
            PartEnd2.EndPoint = (Point3D)((Vector3D)PartEnd2.EndPoint * (double)convertTo(1m));

            foreach (PS_JSON_Cut cut in Cuts)
            {
                cut.BaseDiameter = convertTo(cut.BaseDiameter);
                cut.Mate1CornerRadius = convertTo(cut.Mate1CornerRadius);
                cut.Mate1Diameter = convertTo(cut.Mate1Diameter);
                cut.Mate1Offset = convertTo(cut.Mate1Offset);
                cut.Mate1SweepRadius = convertTo(cut.Mate1SweepRadius);
                cut.Mate1XWidth = convertTo(cut.Mate1XWidth);
                cut.Mate1YLength = convertTo(cut.Mate1YLength);
                cut.RootGap = convertTo(cut.RootGap);
                cut.TabLength = convertTo(cut.TabLength);
                cut.TopDiameter = convertTo(cut.TopDiameter);
                cut.YStart = convertTo(cut.YStart);
            }
        }

        /// <summary>
        /// A non-null input never yields null from the nullable overload, so Convert.ToDecimal here
        /// only unwraps the result.
        /// </summary>
        decimal convertTo(decimal value)
        {
            return Convert.ToDecimal(convertTo((decimal?)value));
        }

        /// <summary>
        /// Null passes through unchanged. The factor comes from the current Units: mm gives 25.4,
        /// inch gives 1/25.4, and unknown leaves 1, e.g. 2 becomes 50.8 once Units is mm.
        /// </summary>
        decimal? convertTo(decimal? value)
        {
            if (!value.HasValue)
                return null;

            decimal factor = 1m;
            switch (Units)
            {
                case enum_Units.inch:
                    factor = 1m / 25.4m;
                    break;
                case enum_Units.mm:
                    factor = 25.4m;
                    break;
            }

            return value * factor;
        }
        #endregion Methods
    }
}
