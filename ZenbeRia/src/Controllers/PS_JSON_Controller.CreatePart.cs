/*
 * Turns Tekla model objects into cut-file records for export. CreatePart reads an object's profile
 * and mapped data, then builds one part from a beam and sorts it into a mitered elbow segment, a
 * fitting, a hanger rod or strut, or a plain pipe. The part is filtered, given end preps and weld
 * joints, and copied as many times as a strut rule asks. Contour plates go through CreatePolygon
 * into the shared processedPolygons list instead, and in preview mode every object's map data is
 * gathered into partData. The helpers all read SettingsController.psSettings, so the capture
 * settings decide which objects become parts and how their ends are set.
 */
using FileLogger;
using Newtonsoft.Json;
using SydaNo;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media.Media3D;
using Tekla.Structures.Model;
using ZenbeRia.Models;

namespace ZenbeRia.Controllers
{
    public static partial class PS_JSON_Controller
    {
        #region Constants

        /// <summary>
        /// The catalog parameters of a pipe profile, in millimetres.
        /// </summary>
        private const string OuterDiameterParameter = "DIAMETER";
        /// <summary>
        /// A profile that lacks either parameter reads as 0, and a plain pipe with a zero diameter
        /// or wall thickness is dropped before it is added.
        /// </summary>
        private const string WallThicknessParameter = "PLATE_THICKNESS";

        /// <summary>
        /// Straight ends start with EndCutName; SetMiteredEnds renames the ends of mitered elbow
        /// segments to MiteredElbowName.
        /// </summary>
        private const string EndCutName = "End Cut";
        private const string MiteredElbowName = "Mitered Elbow";

        /// <summary>
        /// How close two model points (millimetres) must be to meet.
        /// </summary>
        private const double PointTolerance = 1;

        #endregion

        #region Create Part

        /// <summary>
        /// Turns a model object into the cut-file parts it makes: a pipe, a fitting, a mitered elbow
        /// segment or a hanger gives parts; a contour plate gives a polygon in processedPolygons;
        /// other objects give nothing.
        /// </summary>
        internal static IEnumerable<PS_JSON_Part> CreatePart(ModelObject modelObject)
        {
            List<PS_JSON_Part> parts = new List<PS_JSON_Part>();
            enum_Units standard = Helpers.PSUtils.GetProjectStandard();
            Beam beam = modelObject as Beam;
            // Only beams have a catalog profile; for any other object the profile is null and the
            // size parameters read as 0.
            Tekla.Structures.Catalogs.LibraryProfileItem profile = beam == null ? null : GetProfile(beam.Profile.ProfileString);
            List<PropertyValue> mapData = GetAllMapData(modelObject, profile);

            // Map data is gathered here, before any early return, so preview also lists plates and
            // objects that give no part.
            if (preview)
            {
                partData.AddRange(mapData);
            }

            // A plate never becomes a part; it returns an empty list once its polygon is stored.
            if (modelObject is ContourPlate plate)
            {
                processedPolygons.Add(CreatePolygon(plate, standard));
                return parts;
            }

            if (beam == null)
            {
                return parts;
            }

            // CUT and CreateAsPart = true are defaults; the fitting branch below replaces both.
            PS_JSON_Part part = new PS_JSON_Part
            {
                CADImportID = beam.Identifier.GUID.ToString(),
                Name = beam.Name,
                Notes = string.Empty,
                MaterialType = beam.Material.MaterialString,
                PartSpoolID = beam.GetAssembly() == null ? null : AssemblyDataController.GetAssemblyName(beam.GetAssembly()),
                Units = standard,
                CreateAsPart = true,
                PartType = "CUT"
            };
            // Catalog sizes are in millimetres; for an inch project 114.3 becomes 4.5.
            part.OuterDiameter = ToUnits(GetProfileParameter(profile, OuterDiameterParameter), standard);
            part.WallThickness = ToUnits(GetProfileParameter(profile, WallThicknessParameter), standard);
            part.PartEnd1 = new PS_JSON_PartEnd { EndPoint = ToPoint(beam.StartPoint, standard), CutName = EndCutName, CutType = enum_CutType.Straight };
            part.PartEnd2 = new PS_JSON_PartEnd { EndPoint = ToPoint(beam.EndPoint, standard), CutName = EndCutName, CutType = enum_CutType.Straight };

            // Data maps run before classification because Name, Notes, ElbowMitered, RodDiameter1
            // and StrutSize may all come from mapped values.
            ApplyDataMaps(part, mapData);

            // The branches are tested in order, so a mitered elbow stays a cut part even though
            // its name makes it a fitting, and only a part in none of the first three branches
            // must have a positive diameter and wall thickness.
            string kind = GetFittingKind(part.Name);
            bool hasKeyword = HasKeyword(part.Name) || HasKeyword(part.Notes);
            bool isRod = part.RodDiameter1.HasValue;
            bool isStrut = !string.IsNullOrEmpty(part.StrutSize);

            if (kind == "ELBOW" && part.ElbowMitered == true)
            {
                SetMiteredEnds(beam, part);
            }
            else if (kind != null || hasKeyword)
            {
                // A part matched only by its fitting name is dropped unless fitting data is
                // captured; a keyword match is kept either way, and its PartType is null when the
                // name holds no fitting word.
                if (!hasKeyword && !SettingsController.psSettings.captureFittingData)
                {
                    return parts;
                }
                part.CreateAsPart = false;
                part.PartType = kind;
                if (kind == "TEE")
                {
                    // The branch point travels on end 1's model data.
                    part.PartEnd1.ModelData = new ModelData { BranchPoint = ToPoint(GetBranchPoint(beam), standard) };
                }
            }
            else if (isRod || isStrut)
            {
                SetHangerLength(part, isStrut);
            }
            else if (part.OuterDiameter <= 0 || part.WallThickness <= 0)
            {
                return parts;
            }

            // Filters see mapped values and hanger lengths but run before end preps and weld
            // joints are set.
            if (!PassesDataFilters(part))
            {
                return parts;
            }

            // Each end uses its own prep where one is mapped and the part's PipeEndPrep otherwise.
            ApplyEndCondition(part, part.PartEnd1, part.EndPrep1);
            ApplyEndCondition(part, part.PartEnd2, part.EndPrep2);

            // CreateAsPart was set in the initializer or the fitting branch, so Value is never
            // null here; fittings get no weld joints.
            if (SettingsController.psSettings.captureWeldData && part.CreateAsPart.Value)
            {
                SetWeldJoints(beam, part);
            }

            parts.Add(part);

            // The first strut rule the part meets gives the count. With Count 3 the list holds the
            // part plus copies with IDs ending -2 and -3; a count below 2 adds none. Each copy is
            // rebuilt from JSON, so it carries only what serializes and shares no objects with the
            // original.
            StrutRule strutRule = isStrut ? SettingsController.psSettings.strutRules.FirstOrDefault(x => Meets(part, x.Property, x.Operation, x.PropertyValue)) : null;
            for (int i = 2; strutRule != null && i <= strutRule.Count; i++)
            {
                PS_JSON_Part copy = JsonConvert.DeserializeObject<PS_JSON_Part>(JsonConvert.SerializeObject(part));
                copy.CADImportID = part.CADImportID + "-" + i;
                parts.Add(copy);
            }

            return parts;
        }

        private static PS_JSON_Polygon CreatePolygon(ContourPlate plate, enum_Units standard)
        {
            // The thickness is the first number in the profile string, so "PL10*200" gives 10 mm;
            // a string without digits gives 0.
            Match thickness = Regex.Match(plate.Profile.ProfileString, @"\d+(\.\d+)?");
            PS_JSON_Polygon polygon = new PS_JSON_Polygon
            {
                CADImportID = plate.Identifier.GUID.ToString(),
                Name = plate.Name,
                MaterialType = plate.Material.MaterialString,
                PartSpoolID = plate.GetAssembly() == null ? null : AssemblyDataController.GetAssemblyName(plate.GetAssembly()),
                Units = standard,
                PartType = "POLYGON",
                Thickness = ToUnits(thickness.Success ? decimal.Parse(thickness.Value, CultureInfo.InvariantCulture) : 0, standard)
            };
            foreach (Tekla.Structures.Geometry3d.Point point in plate.Contour.ContourPoints)
            {
                polygon.Points.Add(ToPoint(point, standard));
            }
            return polygon;
        }

        #endregion

        #region Units and Geometry

        private static decimal GetProfileParameter(Tekla.Structures.Catalogs.ProfileItem profile, string property)
        {
            // A null profile or a missing parameter both give 0.
            var parameter = profile?.aProfileItemParameters.Cast<Tekla.Structures.Catalogs.ProfileItemParameter>().FirstOrDefault(x => x.Property == property);
            return parameter == null ? 0 : (decimal)parameter.Value;
        }

        private static decimal ToUnits(decimal millimetres, enum_Units standard)
        {
            // Inches keep four decimals and millimetres two.
            return standard == enum_Units.Inches ? Math.Round(millimetres / 25.4m, 4) : Math.Round(millimetres, 2);
        }

        private static Point3D ToPoint(Tekla.Structures.Geometry3d.Point point, enum_Units standard)
        {
            Point3D endPoint = new Point3D(point.X, point.Y, point.Z);
            return standard == enum_Units.Inches ? ConvertXYZToImperial(endPoint) : ConvertXYZToMetric(endPoint);
        }

        /// <summary>
        /// Geometry tests use these raw model millimetres, so PointTolerance is always 1 mm
        /// whatever the project units.
        /// </summary>
        private static Point3D ToPoint3D(Tekla.Structures.Geometry3d.Point point)
        {
            return new Point3D(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// The other beams of the object's assembly.
        /// </summary>
        private static IEnumerable<Beam> GetAssemblyBeams(Beam beam)
        {
            Assembly assembly = beam.GetAssembly();
            if (assembly == null)
            {
                return new Beam[0];
            }
            // The main part and secondaries are gathered, non-beam members dropped, and the beam
            // itself left out by reference.
            return new object[] { assembly.GetMainPart() }.Concat(assembly.GetSecondaries().Cast<object>()).OfType<Beam>().Where(x => x != beam);
        }

        /// <summary>
        /// Where the branch pipe meets a tee: of the pipes in the tee's assembly, the end point
        /// nearest the tee's midpoint that lies off the tee's axis and no farther from its midpoint
        /// than the tee is long; the midpoint where no end does.
        /// </summary>
        private static Tekla.Structures.Geometry3d.Point GetBranchPoint(Beam tee)
        {
            // Tee from (0,0,0) to (200,0,0): the middle is (100,0,0). A branch end at (100,50,0)
            // is 50 away and at 90° to the axis, so its distance from the axis is 50 and it
            // qualifies. Run pipe ends on the axis, such as (0,0,0), have sin 180° near 0 and are
            // skipped.
            Point3D start = ToPoint3D(tee.StartPoint), end = ToPoint3D(tee.EndPoint);
            Point3D middle = Helpers.PSUtils.GetMidPoint(start, end);
            return GetAssemblyBeams(tee)
                .SelectMany(x => new[] { x.StartPoint, x.EndPoint })
                .Where(x => Helpers.PSUtils.DistanceTo(ToPoint3D(x), middle) <= Helpers.PSUtils.DistanceTo(start, end)
                    && Helpers.PSUtils.DistanceTo(ToPoint3D(x), middle) * Math.Sin(Vector3D.AngleBetween(ToPoint3D(x) - middle, end - start) * Math.PI / 180) >= PointTolerance)
                .OrderBy(x => Helpers.PSUtils.DistanceTo(ToPoint3D(x), middle))
                .FirstOrDefault() ?? new Tekla.Structures.Geometry3d.Point(middle.X, middle.Y, middle.Z);
        }

        /// <summary>
        /// Each end of a mitered elbow segment is cut against the axis: 90 where the pipe at that
        /// end goes on straight, 90 - θ/2 where it turns by θ.
        /// </summary>
        private static void SetMiteredEnds(Beam segment, PS_JSON_Part part)
        {
            Point3D start = ToPoint3D(segment.StartPoint), end = ToPoint3D(segment.EndPoint);
            Vector3D axis = end - start;
            // Each tuple pairs a part end with the segment point it stands on.
            foreach (var (partEnd, point) in new[] { (part.PartEnd1, start), (part.PartEnd2, end) })
            {
                // With no neighbour within tolerance the turn stays 0 and the end is cut at 90.
                double turn = 0;
                foreach (Beam neighbour in GetAssemblyBeams(segment))
                {
                    Point3D neighbourStart = ToPoint3D(neighbour.StartPoint), neighbourEnd = ToPoint3D(neighbour.EndPoint);
                    bool atStart = Helpers.PSUtils.DistanceTo(neighbourStart, point) < PointTolerance;
                    if (atStart || Helpers.PSUtils.DistanceTo(neighbourEnd, point) < PointTolerance)
                    {
                        Point3D far = atStart ? neighbourEnd : neighbourStart;
                        // The neighbour's direction is taken as it leaves end 2 or as it arrives
                        // at end 1, so a pipe going straight on gives 0; a 30° turn gives a
                        // Mate1Angle of 75.
                        turn = Vector3D.AngleBetween(axis, partEnd == part.PartEnd2 ? far - point : point - far);
                        // Only the first neighbour touching this end counts.
                        break;
                    }
                }
                partEnd.CutName = MiteredElbowName;
                partEnd.CutType = enum_CutType.Miter;
                partEnd.Mate1Angle = Math.Round((decimal)(90 - turn / 2), 2);
            }
        }

        /// <summary>
        /// Each weld on the pipe sets the joint of the pipe's end nearest the other welded part.
        /// </summary>
        private static void SetWeldJoints(Beam pipe, PS_JSON_Part part)
        {
            foreach (Weld weld in pipe.GetWelds())
            {
                // Whichever side of the weld the pipe is on, the other side is the object to
                // measure against.
                ModelObject other = weld.MainObject == pipe ? weld.SecondaryObject : weld.MainObject;
                List<Point3D> otherPoints = other is Beam beam ? new List<Point3D> { ToPoint3D(beam.StartPoint), ToPoint3D(beam.EndPoint) }
                    : other is ContourPlate plate ? plate.Contour.ContourPoints.Cast<Tekla.Structures.Geometry3d.Point>().Select(ToPoint3D).ToList()
                    : new List<Point3D>();
                // A weld to anything other than a beam or plate leaves no points and sets no
                // joint.
                if (!otherPoints.Any())
                {
                    continue;
                }

                double toStart = otherPoints.Min(x => Helpers.PSUtils.DistanceTo(x, ToPoint3D(pipe.StartPoint)));
                double toEnd = otherPoints.Min(x => Helpers.PSUtils.DistanceTo(x, ToPoint3D(pipe.EndPoint)));
                // A tie goes to end 1; a later weld nearer the same end overwrites the earlier
                // joint.
                PS_JSON_PartEnd partEnd = toStart <= toEnd ? part.PartEnd1 : part.PartEnd2;
                partEnd.Joint = new PS_JSON_Joint
                {
                    MateCADImportID = weld.Identifier.GUID.ToString(),
                    Name = "Weld",
                    JointType = enum_JointType.Weld,
                    Units = part.Units,
                    Diameter = part.OuterDiameter,
                    MaterialType = part.MaterialType,
                    EndPoint1 = partEnd.EndPoint,
                    EndPoint2 = partEnd.EndPoint
                };
            }
        }

        #endregion

        #region Capture Settings

        /// <summary>
        /// The kind of fitting the name names (ELBOW, TEE, FLANGE, ...), or null.
        /// </summary>
        private static string GetFittingKind(string name)
        {
            // Splitting on non-letters matches whole words only: "ELBOW-90" yields ELBOW, but
            // "ELBOWS" matches nothing.
            string[] words = Regex.Split((name ?? string.Empty).ToUpperInvariant(), "[^A-Z]+");
            // Where the name holds several kinds, the first in the enum's declared order wins.
            return Enum.GetNames(typeof(FenveRo.Models.enum_PartType))
                .Where(x => x != "CUT" && x != "PLATE" && x != "POLYGON")
                .FirstOrDefault(x => words.Contains(x));
        }

        private static bool HasKeyword(string text)
        {
            text = (text ?? string.Empty).ToLower();
            // A keyword matches anywhere inside the text, case ignored.
            return SettingsController.psSettings.branchKeywords.Any(x => text.Contains(x.Keyword.ToLower()))
                || SettingsController.psSettings.teeKeywords.Any(x => text.Contains(x.Keyword.ToLower()));
        }

        /// <summary>
        /// Each JSON property that a data map fills gets the mapped value, converted to its type.
        /// </summary>
        private static void ApplyDataMaps(PS_JSON_Part part, List<PropertyValue> mapData)
        {
            foreach (string jsonProperty in SettingsController.JSON_Properties)
            {
                // An empty mapped value leaves the part's current value in place.
                string value = GetCustomMapData(jsonProperty, mapData);
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }

                System.Reflection.PropertyInfo property = typeof(PS_JSON_Part).GetProperty(jsonProperty);
                // Nullable types are unwrapped, so "4.5" can fill a decimal? property.
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                try
                {
                    // A bool takes true from "1", "true" or "yes" and false from any other text,
                    // without a warning.
                    object converted = type == typeof(bool) ? (object)(value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("yes", StringComparison.OrdinalIgnoreCase))
                        : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    property.SetValue(part, converted);
                }
                catch (Exception e)
                {
                    // A value that does not convert leaves the property unchanged and only logs a
                    // warning.
                    TraceLog.Warning(string.Format("Data map {0}: '{1}' is not a {2}. {3}", jsonProperty, value, type.Name, e.Message));
                }
            }
        }

        private static string GetJsonValue(PS_JSON_Part part, string jsonProperty)
        {
            // An unknown or null property name, or a null value, gives an empty string.
            object value = typeof(PS_JSON_Part).GetProperty(jsonProperty ?? string.Empty)?.GetValue(part);
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }

        /// <summary>
        /// Whether the part's JSON property meets the test: Less Than and Greater Than compare
        /// numbers, the other operations compare text, case ignored.
        /// </summary>
        private static bool Meets(PS_JSON_Part part, string jsonProperty, string operation, string propertyValue)
        {
            string value = GetJsonValue(part, jsonProperty).ToLower();
            string test = (propertyValue ?? string.Empty).ToLower();
            // The non-short-circuit & runs both parses so both numbers are always assigned.
            bool numbers = decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal number)
                & decimal.TryParse(test, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal testNumber);
            switch (operation)
            {
                case "Less Than":
                    return numbers && number < testNumber;
                case "Greater Than":
                    return numbers && number > testNumber;
                // Equals works on text, so "4.50" does not equal "4.5", while Less Than and
                // Greater Than fail whenever either side is not a number.
                case "Equals":
                    return value == test;
                case "Does Not Equal":
                    return value != test;
                case "Contains":
                    return value.Contains(test);
                case "Does Not Contain":
                    return !value.Contains(test);
                default:
                    // An unknown operation never matches, which makes an include filter with it
                    // reject every part.
                    return false;
            }
        }

        /// <summary>
        /// A part that meets an Exclude filter is left out; where there are include filters, a part
        /// is kept only when it meets each of them.
        /// </summary>
        private static bool PassesDataFilters(PS_JSON_Part part)
        {
            // Filters without a property are ignored; with no include filters All is true on the
            // empty set.
            var filters = SettingsController.psSettings.dataFilters.Where(x => !string.IsNullOrEmpty(x.PS_JSON_Property)).ToList();
            if (filters.Any(x => x.Exclude && Meets(part, x.PS_JSON_Property, x.Operation, x.PropertyValue)))
            {
                return false;
            }
            return filters.Where(x => !x.Exclude).All(x => Meets(part, x.PS_JSON_Property, x.Operation, x.PropertyValue));
        }

        /// <summary>
        /// The end takes BevelAngle and RootGap from the first end condition for its prep, the
        /// part's material and the part's size, read in the condition's standard.
        /// </summary>
        private static void ApplyEndCondition(PS_JSON_Part part, PS_JSON_PartEnd partEnd, string endPrep)
        {
            string prep = string.IsNullOrEmpty(endPrep) ? part.PipeEndPrep : endPrep;
            if (string.IsNullOrEmpty(prep))
            {
                return;
            }

            // The size is the numeric nominal size where there is one and otherwise the outer
            // diameter, both in the part's units.
            decimal size = decimal.TryParse(part.NominalSize, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal nominal) ? nominal : part.OuterDiameter;
            foreach (EndCondition condition in SettingsController.psSettings.endConditions)
            {
                // The factor turns part units into the condition's standard. An inch part of size
                // 4 checked against a mm condition becomes 101.6; a mm part of 114.3 against an
                // inch condition becomes 4.5.
                decimal toStandard = condition.Standard == "mm" ? (part.Units == enum_Units.Inches ? 25.4m : 1) : (part.Units == enum_Units.Inches ? 1 : 1 / 25.4m);
                decimal conditionSize = size * toStandard;
                // A blank or non-numeric MinSize or MaxSize sets no bound, and a blank material
                // matches any material.
                if (condition.Condition != prep
                    || !(string.IsNullOrEmpty(condition.Material) || condition.Material.Equals(part.MaterialType, StringComparison.OrdinalIgnoreCase))
                    || (decimal.TryParse(condition.MinSize, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal min) && conditionSize < min)
                    || (decimal.TryParse(condition.MaxSize, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal max) && conditionSize > max))
                {
                    continue;
                }

                partEnd.BevelAngle = (decimal)condition.BevelAngle;
                // The root gap is turned back into part units, so 3.2 mm on an inch part becomes
                // 0.126; the bevel angle needs no conversion.
                partEnd.RootGap = Math.Round((decimal)condition.RootGap / toStandard, 4);
                // The first matching condition wins; later ones are not read.
                return;
            }
        }

        /// <summary>
        /// A hanger rod or strut takes its length from its end points, rounded up in inches where
        /// the settings ask for it; a strut length formula gives StrutLength where it is set.
        /// </summary>
        private static void SetHangerLength(PS_JSON_Part part, bool isStrut)
        {
            if (SettingsController.psSettings.roundUpHangerLengths)
            {
                bool metric = part.Units != enum_Units.Inches;
                // Rounding works in inches, so metric points are turned into inches for it and
                // back afterwards.
                Point3D ToInches(Point3D point) => metric ? ConvertXYZToImperial(point) : point;
                Point3D FromInches(Point3D point) => metric ? ConvertXYZToMetric(new Point3D(point.X * 25.4, point.Y * 25.4, point.Z * 25.4)) : point;
                RoundUpHangerPoints(ToInches(part.PartEnd1.EndPoint), ToInches(part.PartEnd2.EndPoint), isStrut, out Point3D endPoint1, out Point3D endPoint2);
                part.PartEnd1.EndPoint = FromInches(endPoint1);
                part.PartEnd2.EndPoint = FromInches(endPoint2);
            }

            // The length is measured after any rounding, in the part's units, to four decimals.
            decimal length = Math.Round((decimal)Helpers.PSUtils.DistanceTo(part.PartEnd1.EndPoint, part.PartEnd2.EndPoint), 4);
            part.Length = length;
            if (!isStrut)
            {
                // A mapped rod length is kept; only a missing one takes the measured length.
                part.RodLength1 = part.RodLength1 ?? length;
                return;
            }

            part.StrutLength = part.StrutLength ?? length;
            if (!string.IsNullOrEmpty(SettingsController.psSettings.strutLengthFormula))
            {
                // Each [Name] in the formula is replaced by that property's text, so
                // "[StrutLength] - 2" with a StrutLength of 24 becomes "24 - 2"; an unknown name
                // becomes an empty string.
                string formula = Regex.Replace(SettingsController.psSettings.strutLengthFormula, @"\[([^\]]+)\]", x => GetJsonValue(part, x.Groups[1].Value));
                // DataTable.Compute evaluates the text as an expression, so "24 - 2" sets
                // StrutLength to 22.
                part.StrutLength = Convert.ToDecimal(new DataTable().Compute(formula, null), CultureInfo.InvariantCulture);
            }
        }

        #endregion
    }
}
