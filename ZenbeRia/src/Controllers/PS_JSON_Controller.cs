/*
 * Turns Tekla model objects into pipe part records, merges connected pieces, and hands the result
 * to a cloud upload dialog or a preview window. ProcessAssemblyElement and ProcessSelectedElement
 * append CreatePart results to the shared processedParts list. GetAllMapData and GetCustomMapData
 * flatten an object's model, project, report and user properties into rows that data maps draw
 * from. Each export or preview entry point resets the shared lists, shows a modal progress dialog,
 * then runs branch, mitered and tee merging in that order on processedParts. Export needs a cloud
 * token and groups cut parts by size and material; preview only serializes the parts.
 */
using FileLogger;
using Newtonsoft.Json;
using SydaNo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media.Media3D;
using Tekla.Structures.Model;

namespace ZenbeRia.Controllers
{
    public static partial class PS_JSON_Controller
    {
        #region Internal Properties

        /// <summary>
        /// Shared accumulator of part records. Every export and preview entry point replaces it
        /// with a new list, and ProcessAssemblyElement and ProcessSelectedElement append to it. The
        /// merge steps return the list they were given after removing the pieces they absorbed.
        /// </summary>
        internal static List<PS_JSON_Part> processedParts = new List<PS_JSON_Part>();
        /// <summary>
        /// Reset together with processedParts at the start of each export or preview run.
        /// </summary>
        internal static List<PS_JSON_Part> processedHoles = new List<PS_JSON_Part>();
        /// <summary>
        /// Polygon records appended after the part records whenever the combined output is built
        /// for upload, saving or preview; reset at the start of each run.
        /// </summary>
        internal static List<PS_JSON_Polygon> processedPolygons = new List<PS_JSON_Polygon>();
        /// <summary>
        /// Property rows handed to the preview window; only the two preview entry points reset it.
        /// </summary>
        internal static List<ZenbeRia.Models.PropertyValue> partData = new List<ZenbeRia.Models.PropertyValue>();

        internal static List<ModelObject> selectedElements = new List<ModelObject>();
        /// <summary>
        /// Assembly identifiers that ExportZenbeRia_Assemblies resolves through
        /// AssemblyDataController to build the comma-separated summary passed to the upload dialog.
        /// </summary>
        internal static List<string> selectedAssemblies = new List<string>();

        /// <summary>
        /// Catalog cache filled by GetProfile on first use. Once it holds any entries it is never
        /// reloaded, so catalog changes made later in the session are not seen.
        /// </summary>
        internal static List<Tekla.Structures.Catalogs.LibraryProfileItem> modelProfiles = new List<Tekla.Structures.Catalogs.LibraryProfileItem>();

        /// <summary>
        /// Set to true by both preview entry points before their progress dialog opens.
        /// </summary>
        internal static bool preview = false;

        #endregion

        #region Private Methods

        /// <summary>
        /// Collects every property row for one model object, each tagged with the object's GUID,
        /// and returns them sorted by property name. Model and model-info properties both use the
        /// "Model." prefix, and Beam.Profile and the catalog profile both use "Profile.", so the
        /// same name can appear twice. Because OrderBy is stable, such duplicates keep the order
        /// they were added in, and GetCustomMapData takes the first one with a non-empty value.
        /// </summary>
        private static List<ZenbeRia.Models.PropertyValue> GetAllMapData(ModelObject modelObject, Tekla.Structures.Catalogs.ProfileItem profile)
        {
            List<ZenbeRia.Models.PropertyValue> properties = new List<ZenbeRia.Models.PropertyValue>();
            // The model, its info and its project info are not specific to this object, yet their
            // rows are added under this object's GUID on every call.
            properties.AddRange(GetObjectProperties(Program.model, modelObject.Identifier.GUID.ToString(), "Model."));
            var modelInfo = Program.model.GetInfo();
            properties.AddRange(GetObjectProperties(modelInfo, modelObject.Identifier.GUID.ToString(), "Model."));
            var projectInfo = Program.model.GetProjectInfo();
            properties.AddRange(GetObjectProperties(projectInfo, modelObject.Identifier.GUID.ToString(), "Project."));
            // The object's own public properties get no prefix, so a property called Name appears
            // simply as Name.
            properties.AddRange(GetObjectProperties(modelObject, modelObject.Identifier.GUID.ToString(), ""));


            // Only beams get assembly number, material, part number and profile rows; for any
            // other object type the profile argument is ignored.
            if (modelObject is Beam)
            {
                properties.AddRange(GetObjectProperties(((Beam)modelObject).AssemblyNumber, modelObject.Identifier.GUID.ToString(), "AssemblyNumber."));
                properties.AddRange(GetObjectProperties(((Beam)modelObject).Material, modelObject.Identifier.GUID.ToString(), "Material."));
                properties.AddRange(GetObjectProperties(((Beam)modelObject).PartNumber, modelObject.Identifier.GUID.ToString(), "PartNumber."));
                properties.AddRange(GetObjectProperties(((Beam)modelObject).Profile, modelObject.Identifier.GUID.ToString(), "Profile."));

                // A null profile skips the catalog rows, leaving only the rows read from
                // Beam.Profile.
                if (profile != null)
                {
                    properties.AddRange(GetObjectProperties(profile, modelObject.Identifier.GUID.ToString(), "Profile."));

                    // Each catalog parameter becomes "Profile." plus the text of its Property,
                    // with its Value converted by ToString.
                    foreach (Tekla.Structures.Catalogs.ProfileItemParameter item in profile.aProfileItemParameters)
                    {
                        properties.Add(new ZenbeRia.Models.PropertyValue() { ObjectId = modelObject.Identifier.GUID.ToString(), Property = "Profile." + item.Property.ToString(), Value = item.Value.ToString() });
                    }
                }
            }

            // Report rows come from Tekla's report engine rather than from reflection, so they
            // carry values such as weights that are not plain object properties.
            properties.AddRange(GetReportProperties(modelObject, modelObject.Identifier.GUID.ToString(), "Report."));

            Hashtable userProperties = new Hashtable();
            // GetAllUserProperties fills the Hashtable passed by reference; an object with no user
            // properties leaves it empty and adds no rows.
            modelObject.GetAllUserProperties(ref userProperties);

            foreach (DictionaryEntry de in userProperties)
            {
                properties.Add(new ZenbeRia.Models.PropertyValue() { ObjectId = modelObject.Identifier.GUID.ToString(), Property = "User." + de.Key.ToString(), Value = de.Value.ToString() });
            }

            // Sorted with the default string comparer, which is culture-sensitive; ties keep
            // insertion order because OrderBy is stable.
            return properties.OrderBy(x => x.Property).ToList();
        }

        /// <summary>
        /// Reads every public property of obj through reflection and returns one row per readable
        /// property, named prefix plus property name. A null value becomes an empty string instead
        /// of being dropped, so the row still exists. A getter that throws, or an indexed property
        /// that needs arguments, is logged and skipped without stopping the others. If obj itself
        /// is null, GetType throws, the outer handler logs it, and an empty list comes back.
        /// </summary>
        private static List<ZenbeRia.Models.PropertyValue> GetObjectProperties(object obj, string id, string prefix)
        {
            List<ZenbeRia.Models.PropertyValue> properties = new List<ZenbeRia.Models.PropertyValue>();

            try
            {
                foreach (System.Reflection.PropertyInfo property in obj.GetType().GetProperties())
                {
                    try
                    {
                        object propInfo = null;
                        string propValue = string.Empty;
                        if (property != null)
                        {
                            // Passing null as the index arguments works only for non-indexed
                            // properties; indexers throw here and fall to the inner catch.
                            propInfo = property.GetValue(obj, null);
                        }
                        if (propInfo != null)
                        {
                            propValue = propInfo.ToString();
                        }
                        // Value text comes from ToString, so numbers follow the current culture
                        // and objects without an override show their type name.
                        properties.Add(new ZenbeRia.Models.PropertyValue() { ObjectId = id, Property = prefix + property.Name, Value = propValue });
                    }
                    catch (Exception e1)
                    {
                        TraceLog.Error("Error in GetAllMapData - Object Property: " + e1.Message, e1);
                    }
                }
            }
            catch (Exception e2)
            {
                // Reached when obj is null or the property list cannot be read; rows added before
                // the failure are still returned.
                TraceLog.Error("Error in GetAllMapData - Object Property: " + e2.Message, e2);
            }

            return properties;
        }

        /// <summary>
        /// Asks Tekla's report engine for a fixed set of report names and returns one row per value
        /// it reports, named prefix plus the report name. An object that is not a ModelObject gives
        /// an empty list, and so does a call that returns false. An exception is logged, and any
        /// rows added before it are returned.
        /// </summary>
        private static List<ZenbeRia.Models.PropertyValue> GetReportProperties(object obj, string id, string prefix)
        {
            List<ZenbeRia.Models.PropertyValue> properties = new List<ZenbeRia.Models.PropertyValue>();
            ArrayList objectProperties = new ArrayList();

            // Text-valued report names, passed in the first position of GetAllReportProperties,
            // the string names.
            objectProperties.Add("NAME");
            objectProperties.Add("SCREW_NAME");
            objectProperties.Add("SCREW_TYPE");
            objectProperties.Add("TYPE");
            objectProperties.Add("TYPE1");
            objectProperties.Add("TYPE2");
            objectProperties.Add("TYPE3");
            objectProperties.Add("TYPE4");
            objectProperties.Add("STANDARD");
            objectProperties.Add("SHORT_NAME");
            objectProperties.Add("MATERIAL");
            objectProperties.Add("FINISH");
            objectProperties.Add("GRADE");

            // Passed in the third position of GetAllReportProperties, the integer names.
            ArrayList assemblyProperties = new ArrayList();
            assemblyProperties.Add("DATE");
            assemblyProperties.Add("FATHER_ID");
            assemblyProperties.Add("GROUP_ID");
            assemblyProperties.Add("HIERARCHY_LEVEL");
            assemblyProperties.Add("MODEL_TOTAL");

            // Numeric report names, including bolt, washer and nut dimensions, passed in the
            // second position, the double names.
            ArrayList numberProperties = new ArrayList();
            numberProperties.Add("EXTRA_LENGTH");
            numberProperties.Add("FLANGE_THICKNESS");
            numberProperties.Add("FLANGE_WIDTH");
            numberProperties.Add("HEIGHT");
            numberProperties.Add("LENGTH");
            numberProperties.Add("PRIMARYWEIGHT");
            numberProperties.Add("PROFILE_WEIGHT");
            numberProperties.Add("ROUNDING_RADIUS");

            numberProperties.Add("LENGTH");
            numberProperties.Add("DIAMETER");
            numberProperties.Add("WEIGHT");
            numberProperties.Add("HEAD_DIAMETER");
            numberProperties.Add("THICKNESS");

            numberProperties.Add("WASHER.THICKNESS");
            numberProperties.Add("WASHER.INNER_DIAMETER");
            numberProperties.Add("WASHER.OUTER_DIAMETER");
            numberProperties.Add("WASHER.THICKNESS1");
            numberProperties.Add("WASHER.INNER_DIAMETER1");
            numberProperties.Add("WASHER.OUTER_DIAMETER1");
            numberProperties.Add("WASHER.THICKNESS2");
            numberProperties.Add("WASHER.INNER_DIAMETER2");
            numberProperties.Add("WASHER.OUTER_DIAMETER2");
            numberProperties.Add("NUT.THICKNESS");
            numberProperties.Add("NUT.INNER_DIAMETER");
            numberProperties.Add("NUT.OUTER_DIAMETER");
            numberProperties.Add("NUT.THICKNESS2");
            numberProperties.Add("NUT.OUTER_DIAMETER2");

            try
            {
                if (obj is ModelObject modelObj)
                {
                    // The capacity is only a sizing hint; the table grows if more entries come
                    // back.
                    var reportProperties = new Hashtable(objectProperties.Count + numberProperties.Count + assemblyProperties.Count);
                    // Names the object has no value for are simply absent from the table, so no
                    // empty rows are produced for them.
                    if (modelObj.GetAllReportProperties(objectProperties, numberProperties, assemblyProperties, ref reportProperties))
                    {
                        foreach (DictionaryEntry de in reportProperties)
                        {
                            // Convert.ToString turns a null value into an empty string where
                            // ToString would throw. Hashtable order is unspecified, but
                            // GetAllMapData sorts the rows afterwards.
                            properties.Add(new ZenbeRia.Models.PropertyValue() { ObjectId = id, Property = prefix + de.Key.ToString(), Value = Convert.ToString(de.Value) });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TraceLog.Error("Error in GetReportProperties: " + ex.Message, ex);
            }

            return properties;
        }

        /// <summary>
        /// Returns the first cached catalog profile whose ProfileName equals profileName exactly,
        /// case included, or null when none matches. The cache is loaded from the catalog only
        /// while it is empty. If the catalog connection is down, nothing is loaded, and every later
        /// call tries the connection again until a load succeeds.
        /// </summary>
        private static Tekla.Structures.Catalogs.LibraryProfileItem GetProfile(string profileName)
        {
            if (!modelProfiles.Any())
            {
                Tekla.Structures.Catalogs.CatalogHandler CatalogHandler = new Tekla.Structures.Catalogs.CatalogHandler();

                if (CatalogHandler.GetConnectionStatus())
                {
                    Tekla.Structures.Catalogs.ProfileItemEnumerator profileEnumerator = CatalogHandler.GetLibraryProfileItems();

                    while (profileEnumerator.MoveNext())
                    {
                        modelProfiles.Add(profileEnumerator.Current as Tekla.Structures.Catalogs.LibraryProfileItem);
                    }
                }
            }

            var profile = modelProfiles.Where(x => x.ProfileName == profileName).FirstOrDefault();

            if (profile != null)
            {
                return profile;
            }

            return null;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Resolves the output value for one JSON property from the data maps in settings. Maps are
        /// matched on PS_JSON_Property case-insensitively and tried in settings order. The first
        /// map whose template resolves at least one placeholder supplies the value; this is noticed
        /// at the top of the next iteration, or after the loop for the last map. With no matching
        /// map, or none that resolves anything, the result is an empty string.
        /// </summary>
        internal static string GetCustomMapData(string jsonProperty, List<ZenbeRia.Models.PropertyValue> properties)
        {
            string propValue = string.Empty;

            foreach (var map in SettingsController.psSettings.dataMaps.Where(x => x.PS_JSON_Property.ToLower() == jsonProperty.ToLower()))
            {
                if (!string.IsNullOrEmpty(propValue))
                {
                    return propValue;
                }

                bool found = false;
                string val = string.Empty;
                // A template without any "[" is wrapped in brackets, so "Report.NAME" and
                // "[Report.NAME]" behave the same. The loop below reads the tokens as literal text
                // or as "[", a name and a closing token, for example "Pipe-", "[", "Report.NAME",
                // "]".
                var split = Helpers.PSUtils.SplitAndKeep(map.Project_Property.Contains("[") ? map.Project_Property : "[" + map.Project_Property + "]", '[', ']').ToList();
                for (int i = 0; i < split.Count; i++)
                {
                    // A "[" counts as a placeholder only when a name and a closing token follow
                    // it; a "[" in the last two positions is copied as literal text.
                    if (split[i] == "[" && split.Count > i + 2)
                    {
                        foreach (var property in properties)
                        {
                            // Names are compared exactly, case included, and only the first row
                            // with a non-empty value is used. For example, with rows A="" and
                            // A="5" in that order, "[A]" yields "5".
                            if (property.Property == split[i + 1])
                            {
                                var propertyVal = property.Value;
                                if (!string.IsNullOrEmpty(propertyVal))
                                {
                                    val += propertyVal;
                                    found = true;
                                    break;
                                }
                            }
                        }
                        // Skips the name and the closing token; the loop's increment then moves to
                        // the token after them.
                        i = i + 2;
                    }
                    else
                    {
                        // Literal text is kept even when a placeholder beside it fails. For
                        // example, the tokens of "[A]-[B]" with only B resolving to "7" give "-7",
                        // and found is true, so "-7" is used.
                        val += split[i];
                    }
                }

                // If no placeholder resolved, the literal-only text is discarded, so "Pipe-[X]"
                // with X absent contributes nothing rather than "Pipe-".
                if (found)
                {
                    propValue = val;
                }
            }

            return propValue;
        }

        /// <summary>
        /// Lengthens the segment between two hanger end points symmetrically so its length becomes
        /// a whole multiple of the configured strut or rod length. That length is converted to
        /// inches, so the points must be in inches for the result to match. A configured length of
        /// zero, or any exception, returns the points unchanged.
        /// </summary>
        private static void RoundUpHangerPoints(Point3D endPoint1, Point3D endPoint2, bool isStrut, out Point3D adjEndPoint1, out Point3D adjEndPoint2)
        {
            try
            {
                // && binds tighter than ||, so this reads as (strut with strut length zero) or
                // (rod with rod length zero).
                if (isStrut && SettingsController.psSettings.hangerStrutLengths == 0 || !isStrut && SettingsController.psSettings.hangerRodLengths == 0)
                {
                    adjEndPoint1 = endPoint1;
                    adjEndPoint2 = endPoint2;
                    return;
                }

                // Millimetre settings are divided by 25.4; for example, a 304.8 mm rod length
                // becomes 12 inches.
                var len = isStrut ? SettingsController.psSettings.hangerStrutLengthsUnits == enum_Units.Inches ? SettingsController.psSettings.hangerStrutLengths : SettingsController.psSettings.hangerStrutLengths / 25.4 : SettingsController.psSettings.hangerRodLengthsUnits == enum_Units.Inches ? SettingsController.psSettings.hangerRodLengths : SettingsController.psSettings.hangerRodLengths / 25.4;

                // Adding half a length before rounding up means the total always grows by at least
                // len/2. With len 12, dist 100 gives ceil(106/12) = 9 pieces, 108 in total. Dist
                // 96 also gives ceil(102/12) = 9 pieces, 108 in total, not 96.
                double count = Math.Ceiling((Helpers.PSUtils.DistanceTo(endPoint1, endPoint2) + len / 2) / len);
                var dist = Helpers.PSUtils.DistanceTo(endPoint1, endPoint2);
                Vector3D vector = endPoint2 - endPoint1;
                vector.Normalize();
                // The extra length, count*len minus dist, is split evenly between the ends; for
                // dist 100 and a total of 108, each point moves 4 outward along the segment
                // direction.
                adjEndPoint1 = endPoint1 - vector * ((count * len - dist) / 2);
                adjEndPoint2 = endPoint2 + vector * ((count * len - dist) / 2);
            }
            catch
            {
                adjEndPoint1 = endPoint1;
                adjEndPoint2 = endPoint2;
            }
        }

        /// <summary>
        /// Treats two points as equal when every axis differs by strictly less than tol, a box test
        /// rather than a distance test. With tol 1, (0,0,0) and (0.9,0.9,0.9) are equal although
        /// they are about 1.56 apart. A difference of exactly 1 on any single axis makes them
        /// unequal. Callers in this class pass a tolerance of 1 in the points' own units.
        /// </summary>
        private static bool AreEqual(Point3D pnt1, Point3D pnt2, decimal tol)
        {
            if (Math.Abs(pnt1.X - pnt2.X) >= (double)tol)
            {
                return false;
            }
            else if (Math.Abs(pnt1.Y - pnt2.Y) >= (double)tol)
            {
                return false;
            }
            else if (Math.Abs(pnt1.Z - pnt2.Z) >= (double)tol)
            {
                return false;
            }
            return true;
        }

        private static Point3D ConvertXYZToImperial(Point3D endPoint)
        {
            // Divides each coordinate by 25.4 to turn millimetres into inches and rounds to four
            // decimals with Math.Round's default banker's rounding; 254 mm becomes 10.
            return new Point3D(Math.Round(endPoint.X / 25.4, 4), Math.Round(endPoint.Y / 25.4, 4), Math.Round(endPoint.Z / 25.4, 4));
        }

        private static Point3D ConvertXYZToMetric(Point3D endPoint)
        {
            // Keeps millimetres and only rounds to two decimals; no scaling takes place.
            return new Point3D(Math.Round(endPoint.X, 2), Math.Round(endPoint.Y, 2), Math.Round(endPoint.Z, 2));
        }

        /// <summary>
        /// Builds the cloud records for the parts. A part created as a piece becomes a "CUT"
        /// record. Each of its ends whose joint has a mate CAD import ID adds one joint record
        /// keyed by that mate ID and typed with the upper-cased joint type. Other parts become
        /// records typed with their own PartType, and project and cut-file IDs stay 0. CreateAsPart
        /// must hold a value, since reading Value of a null nullable bool throws
        /// InvalidOperationException.
        /// </summary>
        internal static List<FenveRo.Models.CloudProjectPart> GetProjectParts(List<PS_JSON_Part> parts)
        {
            var projectParts = new List<FenveRo.Models.CloudProjectPart>();

            foreach (var part in parts)
            {
                if (part.CreateAsPart.Value)
                {
                    // In the serialized JSON, "&#39;" is turned back into an apostrophe and every
                    // "ø" is removed before it is stored as part_data.
                    var data = JsonConvert.SerializeObject(part).Replace("&#39;", "'").Replace("ø", "");
                    projectParts.Add(new FenveRo.Models.CloudProjectPart() { project_id = 0, cutfile_id = 0, CADImportID = part.CADImportID, part_type = "CUT", part_data = data });

                    if (part.PartEnd1.Joint != null && !string.IsNullOrEmpty(part.PartEnd1.Joint.MateCADImportID))
                    {
                        var end1Data = JsonConvert.SerializeObject(part.PartEnd1.Joint).Replace("&#39;", "'").Replace("ø", "");
                        // When a later end names a mate ID that already has a record, the earlier
                        // record is kept and nothing is added. The check only sees records added
                        // so far.
                        if (!projectParts.Where(x => x.CADImportID == part.PartEnd1.Joint.MateCADImportID).Any())
                        {
                            projectParts.Add(new FenveRo.Models.CloudProjectPart() { project_id = 0, cutfile_id = 0, CADImportID = part.PartEnd1.Joint.MateCADImportID, part_type = part.PartEnd1.Joint.JointType.ToString().ToUpper(), part_data = end1Data });
                        }
                    }

                    if (part.PartEnd2.Joint != null && !string.IsNullOrEmpty(part.PartEnd2.Joint.MateCADImportID))
                    {
                        var end2Data = JsonConvert.SerializeObject(part.PartEnd2.Joint).Replace("&#39;", "'").Replace("ø", "");
                        if (!projectParts.Where(x => x.CADImportID == part.PartEnd2.Joint.MateCADImportID).Any())
                        {
                            projectParts.Add(new FenveRo.Models.CloudProjectPart() { project_id = 0, cutfile_id = 0, CADImportID = part.PartEnd2.Joint.MateCADImportID, part_type = part.PartEnd2.Joint.JointType.ToString().ToUpper(), part_data = end2Data });
                        }
                    }
                }
                else
                {
                    // Parts not created as pieces are always added, without the duplicate check
                    // used for joints.
                    var data = JsonConvert.SerializeObject(part).Replace("&#39;", "'").Replace("ø", "");
                    projectParts.Add(new FenveRo.Models.CloudProjectPart() { project_id = 0, cutfile_id = 0, CADImportID = part.CADImportID, part_type = part.PartType, part_data = data });
                }
            }

            return projectParts;
        }

        /// <summary>
        /// Folds branch pieces into the pipe network using the branch keywords from settings.
        /// Non-created parts whose Name or Notes contain a keyword, case-insensitively, are split
        /// into saddles (Extend false) and extensions (Extend true); a part matching both kinds
        /// lands in both lists. All saddles are turned into created parts first, so the extension
        /// pass can already match against them. Returns the same list object with absorbed
        /// extensions removed.
        /// </summary>
        internal static List<PS_JSON_Part> ProcessBranchExtensions(List<PS_JSON_Part> parts)
        {
            List<PS_JSON_Part> saddles = parts.Where(x => !x.CreateAsPart.Value && (SettingsController.psSettings.branchKeywords.Where(y => x.Name.ToLower().Contains(y.Keyword.ToLower()) && y.Extend == false).Any() || SettingsController.psSettings.branchKeywords.Where(y => x.Notes.ToLower().Contains(y.Keyword.ToLower()) && y.Extend == false).Any())).ToList();
            List<PS_JSON_Part> extensions = parts.Where(x => !x.CreateAsPart.Value && (SettingsController.psSettings.branchKeywords.Where(y => x.Name.ToLower().Contains(y.Keyword.ToLower()) && y.Extend == true).Any() || SettingsController.psSettings.branchKeywords.Where(y => x.Notes.ToLower().Contains(y.Keyword.ToLower()) && y.Extend == true).Any())).ToList();
            foreach (var saddle in saddles)
            {
                // A saddle with no wall thickness borrows it from the first created part with an
                // end within tolerance of the saddle's first end. If there is none, it uses a part
                // touching the saddle's second end.
                if (saddle.WallThickness == 0)
                {
                    decimal decTolerance = 1;
                    var firstMatch = parts.Where(x => x.CreateAsPart.Value &&
                        (AreEqual(x.PartEnd1.EndPoint, saddle.PartEnd1.EndPoint, decTolerance) ||
                        AreEqual(x.PartEnd2.EndPoint, saddle.PartEnd1.EndPoint, decTolerance)))
                        .FirstOrDefault();

                    var secondMatch = parts.Where(x => x.CreateAsPart.Value &&
                            (AreEqual(x.PartEnd1.EndPoint, saddle.PartEnd2.EndPoint, decTolerance) ||
                            AreEqual(x.PartEnd2.EndPoint, saddle.PartEnd2.EndPoint, decTolerance)))
                            .FirstOrDefault();

                    var match = firstMatch ?? secondMatch;
                    if (match != null)
                    {
                        saddle.WallThickness = match.WallThickness;
                    }
                }
                // Anything still not positive, negative values included, falls back to 0.125.
                saddle.WallThickness = saddle.WallThickness > 0 ? saddle.WallThickness : 0.125m;
                saddle.CreateAsPart = true;
            }
            // Each extension is merged into a created part that touches it: the part's touching
            // end is replaced by the extension's far end, so the part now spans both.
            foreach (var saddle in extensions)
            {
                decimal decTolerance = 1;
                var firstMatch = parts.Where(x => x.CreateAsPart.Value &&
                       (AreEqual(x.PartEnd1.EndPoint, saddle.PartEnd1.EndPoint, decTolerance) ||
                       AreEqual(x.PartEnd2.EndPoint, saddle.PartEnd1.EndPoint, decTolerance)))
                       .FirstOrDefault();

                var secondMatch = parts.Where(x => x.CreateAsPart.Value &&
                        (AreEqual(x.PartEnd1.EndPoint, saddle.PartEnd2.EndPoint, decTolerance) ||
                        AreEqual(x.PartEnd2.EndPoint, saddle.PartEnd2.EndPoint, decTolerance)))
                        .FirstOrDefault();

                var matchedPart = firstMatch ?? secondMatch;
                if (matchedPart != null)
                {
                    // Checks run in this order and the first hit wins. Example: a part runs from
                    // (0,0,0) to (100,0,0) and an extension from (100,0,0) to (130,0,0). The
                    // part's second end matches the extension's first end, so it takes the
                    // extension's second end, and the length becomes 130.
                    if (AreEqual(matchedPart.PartEnd1.EndPoint, saddle.PartEnd1.EndPoint, decTolerance))
                    {
                        matchedPart.PartEnd1 = saddle.PartEnd2;
                    }
                    else if (AreEqual(matchedPart.PartEnd1.EndPoint, saddle.PartEnd2.EndPoint, decTolerance))
                    {
                        matchedPart.PartEnd1 = saddle.PartEnd1;
                    }
                    else if (AreEqual(matchedPart.PartEnd2.EndPoint, saddle.PartEnd1.EndPoint, decTolerance))
                    {
                        matchedPart.PartEnd2 = saddle.PartEnd2;
                    }
                    else if (AreEqual(matchedPart.PartEnd2.EndPoint, saddle.PartEnd2.EndPoint, decTolerance))
                    {
                        matchedPart.PartEnd2 = saddle.PartEnd1;
                    }

                    // Length is the straight distance between the new ends, converted to decimal;
                    // any bend along the merged run is not measured.
                    matchedPart.Length = (decimal)(Helpers.PSUtils.DistanceTo(matchedPart.PartEnd1.EndPoint, matchedPart.PartEnd2.EndPoint));

                    // Removing from parts is possible inside this loop because the loop runs over
                    // the separate extensions list.
                    parts.Remove(saddle);
                }
                else
                {
                    // An extension with nothing to attach to becomes its own created part, with
                    // the same thickness default as saddles.
                    saddle.WallThickness = saddle.WallThickness > 0 ? saddle.WallThickness : 0.125m;
                    saddle.CreateAsPart = true;
                }
            }

            return parts;
        }

        /// <summary>
        /// Absorbs mitered-elbow pieces cut at 90 into an adjoining straight part that has an end
        /// cut. Candidates are created parts with a "Mitered Elbow" cut on either end and a
        /// Mate1Angle of exactly 90 on either end; the two need not be on the same end. The angle
        /// test is exact, so 89.9 does not qualify. Unmatched miters stay in the list unchanged.
        /// </summary>
        internal static List<PS_JSON_Part> ProcessMiteredExtensions(List<PS_JSON_Part> parts)
        {
            int ninety = 90;
            List<PS_JSON_Part> miters = parts.Where(x =>
            {
                if (x.CreateAsPart.Value)
                {
                    if (((x.PartEnd1.CutName == "Mitered Elbow") || (x.PartEnd2.CutName == "Mitered Elbow")))
                    {
                        return (x.PartEnd1.Mate1Angle == ninety) || (x.PartEnd2.Mate1Angle == ninety);
                    }
                }

                return false;
            })
           .ToList();

            // Match targets are limited to created parts with an "End Cut" on either end, so a
            // miter merges into another miter only if that one also has an end cut.
            List<PS_JSON_Part> separatedParts = parts.Where(x => x.CreateAsPart.Value && (x.PartEnd1.CutName == "End Cut" || x.PartEnd2.CutName == "End Cut")).ToList();
            foreach (var miter in miters)
            {
                decimal decTolerance = 1;
                // Only miter ends whose own Mate1Angle is 90 are used for matching, and a part
                // touching the first end is preferred over one touching the second.
                var firstMatch = separatedParts.Where(x =>
                {
                    if (x.CreateAsPart.Value)
                    {
                        if (miter.PartEnd1.Mate1Angle == ninety)
                        {
                            return (AreEqual(x.PartEnd1.EndPoint, miter.PartEnd1.EndPoint, decTolerance) ||
                            AreEqual(x.PartEnd2.EndPoint, miter.PartEnd1.EndPoint, decTolerance));
                        }
                    }
                    return false;
                })
                .FirstOrDefault();

                var secondMatch = separatedParts.Where(x =>
                {
                    if (x.CreateAsPart.Value)
                    {
                        if (miter.PartEnd2.Mate1Angle == ninety)
                        {
                            return (AreEqual(x.PartEnd1.EndPoint, miter.PartEnd2.EndPoint, decTolerance) ||
                                AreEqual(x.PartEnd2.EndPoint, miter.PartEnd2.EndPoint, decTolerance));
                        }
                    }
                    return false;
                })
                    .FirstOrDefault();

                var match = firstMatch ?? secondMatch;
                if (match != null)
                {
                    // Each branch repeats the 90 check for the miter end, so a touching end whose
                    // angle is not 90 is never replaced. The matched part's end then takes the
                    // miter's opposite end, as in ProcessBranchExtensions.
                    if (AreEqual(match.PartEnd1.EndPoint, miter.PartEnd1.EndPoint, decTolerance) && miter.PartEnd1.Mate1Angle == ninety)
                    {
                        match.PartEnd1 = miter.PartEnd2;
                    }
                    else if (AreEqual(match.PartEnd1.EndPoint, miter.PartEnd2.EndPoint, decTolerance) && miter.PartEnd2.Mate1Angle == ninety)
                    {
                        match.PartEnd1 = miter.PartEnd1;
                    }
                    else if (AreEqual(match.PartEnd2.EndPoint, miter.PartEnd1.EndPoint, decTolerance) && miter.PartEnd1.Mate1Angle == ninety)
                    {
                        match.PartEnd2 = miter.PartEnd2;
                    }
                    else if (AreEqual(match.PartEnd2.EndPoint, miter.PartEnd2.EndPoint, decTolerance) && miter.PartEnd2.Mate1Angle == ninety)
                    {
                        match.PartEnd2 = miter.PartEnd1;
                    }

                    match.Length = (decimal)(Helpers.PSUtils.DistanceTo(match.PartEnd1.EndPoint, match.PartEnd2.EndPoint));

                    // The miter leaves the list; the part it joined now reaches the miter's far
                    // end.
                    parts.Remove(miter);
                }
            }

            return parts;
        }

        /// <summary>
        /// Replaces keyword-marked tees with straight runs. For each tee, the pipes touching its
        /// two run ends are joined into one, and the pipe touching its branch point is pulled back
        /// to the midpoint of the run ends. Tees are non-created parts of type "TEE" whose Name or
        /// Notes contain a tee keyword, case-insensitively.
        /// </summary>
        internal static List<PS_JSON_Part> ProcessTeeConversions(List<PS_JSON_Part> parts)
        {
            var tees = parts.Where(x => !x.CreateAsPart.Value && ((x.PartType == "TEE") && ((SettingsController.psSettings.teeKeywords.Where(y => x.Name.ToLower().Contains(y.Keyword.ToLower())).Any()) || (SettingsController.psSettings.teeKeywords.Where(y => x.Notes.ToLower().Contains(y.Keyword.ToLower())).Any())))).ToList();
            var remainingParts = parts.Where(x => x.CreateAsPart.Value && (x.PartEnd1.CutName == "End Cut" || x.PartEnd2.CutName == "End Cut")).ToList();
            foreach (var tee in tees)
            {
                // The branch point comes from the first end's model data, which must be of the
                // ModelData type used in the cast, or the cast throws InvalidCastException.
                var sidePoint = ((ZenbeRia.Models.ModelData)tee.PartEnd1.ModelData).BranchPoint;
                // The midpoint of the two run ends becomes the new end for the branch pipe.
                var firstPoint = Helpers.PSUtils.GetMidPoint(tee.PartEnd1.EndPoint, tee.PartEnd2.EndPoint);

                decimal decTolerance = 1;
                // All three searches consider only created parts and take the first one with
                // either end within tolerance 1 of the target point.
                var firstFirstMatch = parts.Where(x => x.CreateAsPart.Value &&
                          (AreEqual(x.PartEnd1.EndPoint, tee.PartEnd1.EndPoint, decTolerance) ||
                          AreEqual(x.PartEnd2.EndPoint, tee.PartEnd1.EndPoint, decTolerance)))
                          .FirstOrDefault();

                var firstSecondMatch = parts.Where(x => x.CreateAsPart.Value &&
                        (AreEqual(x.PartEnd1.EndPoint, tee.PartEnd2.EndPoint, decTolerance) ||
                        AreEqual(x.PartEnd2.EndPoint, tee.PartEnd2.EndPoint, decTolerance)))
                        .FirstOrDefault();

                var firstThirdMatch = parts.Where(x => x.CreateAsPart.Value &&
                        (AreEqual(x.PartEnd1.EndPoint, sidePoint, decTolerance) ||
                        AreEqual(x.PartEnd2.EndPoint, sidePoint, decTolerance)))
                        .FirstOrDefault();

                // The run is joined only when pipes are found at both run ends. Otherwise the tee
                // and the pipes stay as they are, though the branch pipe below can still be moved.
                if (firstFirstMatch != null && firstSecondMatch != null)
                {
                    // Each pipe's outer end is the end farther from the other pipe's first end.
                    // Example along X: pipe A runs 0 to 100, the tee 100 to 110, and pipe B 110 to
                    // 200. A's first end is 110 from B's first end, against 10 for its second end,
                    // so A keeps end 0. B's first end is 110 from A's first end, against 200 for
                    // its second end, so B's end at 200 is chosen.
                    var endToConnect1 = Helpers.PSUtils.DistanceTo(firstFirstMatch.PartEnd1.EndPoint, firstSecondMatch.PartEnd1.EndPoint) > Helpers.PSUtils.DistanceTo(firstFirstMatch.PartEnd2.EndPoint, firstSecondMatch.PartEnd1.EndPoint) ? firstFirstMatch.PartEnd1 : firstFirstMatch.PartEnd2;
                    var endToConnect2 = Helpers.PSUtils.DistanceTo(firstSecondMatch.PartEnd1.EndPoint, firstFirstMatch.PartEnd1.EndPoint) > Helpers.PSUtils.DistanceTo(firstSecondMatch.PartEnd2.EndPoint, firstFirstMatch.PartEnd1.EndPoint) ? firstSecondMatch.PartEnd1 : firstSecondMatch.PartEnd2;

                    // The end of A that is not its outer end takes B's outer end; in the example,
                    // A then runs from 0 to 200 with length 200.
                    if (endToConnect1 == firstFirstMatch.PartEnd1)
                        firstFirstMatch.PartEnd2 = endToConnect2;
                    if (endToConnect1 == firstFirstMatch.PartEnd2)
                        firstFirstMatch.PartEnd1 = endToConnect2;

                    // The second pipe and the tee are both absorbed into the first pipe and
                    // removed.
                    parts.Remove(firstSecondMatch);
                    parts.Remove(tee);

                    firstFirstMatch.Length = (decimal)(Helpers.PSUtils.DistanceTo(firstFirstMatch.PartEnd1.EndPoint, firstFirstMatch.PartEnd2.EndPoint));
                }

                // The branch pipe's end point is changed in place, unlike the run merge, which
                // swaps whole end objects. Continuing the example, a branch ending at the branch
                // point moves to (105,0,0).
                if (firstThirdMatch != null)
                {
                    if (AreEqual(firstThirdMatch.PartEnd1.EndPoint, sidePoint, decTolerance))
                    {
                        firstThirdMatch.PartEnd1.EndPoint = firstPoint;
                    }
                    else if (AreEqual(firstThirdMatch.PartEnd2.EndPoint, sidePoint, decTolerance))
                    {
                        firstThirdMatch.PartEnd2.EndPoint = firstPoint;
                    }

                    firstThirdMatch.Length = (decimal)(Helpers.PSUtils.DistanceTo(firstThirdMatch.PartEnd1.EndPoint, firstThirdMatch.PartEnd2.EndPoint));
                }
            }

            return parts;
        }
        #endregion

        #region Public Commands

        /// <summary>
        /// Creates records for one assembly, its main part first and then each secondary, appending
        /// only non-null records that have a CADImportID. Any exception is logged and shown in a
        /// message box; records appended before the failure stay in processedParts.
        /// </summary>
        internal static void ProcessAssemblyElement(string assemblyId)
        {
            Assembly assembly = AssemblyDataController.GetAssembly(assemblyId);

            try
            {
                TraceLog.Info("ElementID: " + assemblyId + " - Creating Part.");

                processedParts.AddRange(CreatePart(assembly.GetMainPart()).Where(x => x != null && x.CADImportID != null));

                foreach (ModelObject item in assembly.GetSecondaries())
                {
                    processedParts.AddRange(CreatePart(item).Where(x => x != null && x.CADImportID != null));
                }
            }
            catch (Exception e)
            {
                TraceLog.Error(e.Message, e);
                System.Windows.MessageBox.Show(e.Message, "Create ZenbeRia Part");
            }
        }

        /// <summary>
        /// Does the same as ProcessAssemblyElement for a single selected object.
        /// </summary>
        internal static void ProcessSelectedElement(ModelObject modelObject)
        {
            try
            {
                TraceLog.Info("ElementID: " + modelObject.Identifier.GUID.ToString() + " - Creating Part.");

                processedParts.AddRange(CreatePart(modelObject).Where(x => x != null && x.CADImportID != null));
            }
            catch (Exception e)
            {
                TraceLog.Error(e.Message, e);
                System.Windows.MessageBox.Show(e.Message, "Create ZenbeRia Part");
            }
        }

        /// <summary>
        /// Export entry point for the selected assemblies. It resets the shared lists, builds the
        /// summary text, runs the progress dialog, merges pieces, logs in to the cloud and groups
        /// cut parts. It then shows the upload dialog and saves the output to a file when that
        /// dialog returns false.
        /// </summary>
        internal static void ExportZenbeRia_Assemblies()
        {
            processedParts = new List<PS_JSON_Part>();
            processedHoles = new List<PS_JSON_Part>();
            processedPolygons = new List<PS_JSON_Polygon>();
            string selected = string.Empty;
            var standard = Helpers.PSUtils.GetProjectStandard();

            // Each assembly adds "Name Prefix StartNumber, "; two assemblies give "PIPE P 1, PIPE
            // P 2" once the trailing comma and space are cut below.
            foreach (var i in selectedAssemblies)
            {
                Assembly assembly = AssemblyDataController.GetAssembly(i);

                selected += string.Format("{0} {1} {2}", assembly.Name, assembly.AssemblyNumber.Prefix, assembly.AssemblyNumber.StartNumber) + ", ";
            }

            if (!string.IsNullOrEmpty(selected))
            {
                selected = selected.Substring(0, selected.Length - 2);
            }

            using (ZenbeRia.Views.frmProgressBar progressBar = new ZenbeRia.Views.frmProgressBar("Spools"))
            {
                var progressHelper = new System.Windows.Interop.WindowInteropHelper(progressBar);

                // The dialog is owned by the host process's main window only when that window has
                // a title.
                if (!string.IsNullOrEmpty(Process.GetCurrentProcess().MainWindowTitle))
                {
                    progressHelper.Owner = Process.GetCurrentProcess().MainWindowHandle;
                }

                progressBar.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

                progressBar.ShowDialog();

                // Only an explicit false cancels; a null DialogResult continues with whatever was
                // collected.
                if (progressBar.DialogResult == false)
                {
                    return;
                }
            }

            // Branch extensions run first because they turn saddles and unmatched extensions into
            // created parts that the mitered and tee steps can then match.
            if (processedParts.Any() && SettingsController.psSettings.branchKeywords.Any())
            {
                processedParts = ProcessBranchExtensions(processedParts);
            }
            // Mitered merging is skipped unless some part has a mitered elbow end.
            if (processedParts.Any() && processedParts.Where(x => x.PartEnd1.CutName == "Mitered Elbow" || x.PartEnd2.CutName == "Mitered Elbow").Any())
            {
                processedParts = ProcessMiteredExtensions(processedParts);
            }
            if (processedParts.Any() && SettingsController.psSettings.teeKeywords.Any())
            {
                processedParts = ProcessTeeConversions(processedParts);
            }
            if (processedParts.Any())
            {
                // Clearing the token first means a token from an earlier run never passes the
                // check below; a new one must come from CheckCredentials.
                FenveRo.CloudController.token = string.Empty;

                // Login is tried only when both email and password are set. Otherwise the error
                // box is skipped and the account notice below appears directly.
                if (!string.IsNullOrEmpty(SettingsController.psSettings.cloudEmail) && !string.IsNullOrEmpty(SettingsController.psSettings.cloudPassword))
                {
                    TraceLog.Info("ZenbeRia Cloud: Checking Credentials");

                    string response = string.Empty;
                    FenveRo.CloudController.CheckCredentials(SettingsController.psSettings.cloudEmail, SettingsController.psSettings.cloudPassword, out response);
                    TraceLog.Info("ZenbeRia Cloud: Credential Response: " + response);

                    if (string.IsNullOrEmpty(FenveRo.CloudController.token))
                    {
                        System.Windows.MessageBox.Show("Error logging in to ZenbeRia Cloud", "Error");
                    }
                }

                // Without a token nothing is uploaded or saved, and the run ends after the notice.
                if (string.IsNullOrEmpty(FenveRo.CloudController.token))
                {
                    Utilities.ConfirmationViewUtility.DisplayConfirmationView("A valid ZenbeRia Portal Account is required to send data to any cloud platform. Set up a connection in Application Settings.", MessageType.Error, false, "Register for a ZenbeRia Portal Account", "https://portal.zenberia.example/account");
                    return;
                }

                foreach (var part in processedParts)
                {
                    // Slashes and backslashes in material names become underscores, so "A/B"
                    // becomes "A_B"; a null material stays null.
                    part.MaterialType = part.MaterialType?.Replace("/", "_").Replace(@"\", "_");
                }

                // Built after material names are rewritten, so the serialized records carry the
                // underscore form.
                var projectParts = GetProjectParts(processedParts);
                var svcModels = processedParts.Where(x => x.PartType == "FILE").ToList();

                List<Models.SeparatedCutList> separatedParts = new List<Models.SeparatedCutList>();
                var remainingParts = processedParts.Where(x => x.PartType != null && x.PartType != "CUT" && x.PartType != "FILE").ToList();

                foreach (var part in processedParts.Where(x => x.PartType == "CUT" || x.PartType == null).ToList())
                {
                    // Cut parts, including those with no PartType, are grouped by exact equality
                    // of nominal size, outer diameter, wall thickness and material; the first part
                    // with a new combination starts a group.
                    var existingSeparatedPart = separatedParts.Where(x => x.metadata.NominalSize == part.NominalSize && x.metadata.OuterDiameter == part.OuterDiameter && x.metadata.WallThickness == part.WallThickness && x.metadata.Material == part.MaterialType).FirstOrDefault();
                    if (existingSeparatedPart == null)
                    {
                        Models.SeparatedCutList newSeparatedPart = new Models.SeparatedCutList
                        {
                            metadata = new Models.StratusMetadata
                            {
                                NominalSize = part.NominalSize,
                                OuterDiameter = part.OuterDiameter,
                                WallThickness = part.WallThickness,
                                Material = part.MaterialType
                            },
                            parts = new List<PS_JSON_Part> { part }
                        };
                        // Every new group also receives all parts that are neither cut nor file
                        // parts, so those parts appear in each group's output. When they are
                        // created as parts, they are also counted in each group's totals.
                        newSeparatedPart.parts.AddRange(remainingParts);
                        separatedParts.Add(newSeparatedPart);
                    }
                    else
                    {
                        existingSeparatedPart.parts.Add(part);
                    }
                }

                foreach (var separatedPart in separatedParts)
                {
                    if (separatedPart.parts.Any())
                    {
                        separatedPart.data = Controllers.APEXController.GetOutputString(separatedPart.parts, Controllers.SettingsController.GetPSConnectEncryptionKey(), Controllers.SettingsController.GetPSConnectEncryptionSalt());

                        int count = 0;
                        decimal totalLength = 0;
                        foreach (var part in separatedPart.parts)
                        {
                            // Only created parts count. Inch lengths add directly, millimetre
                            // lengths are divided by 25.4, and any other unit adds nothing; 120 in
                            // plus 254 mm gives 130.
                            if (part.CreateAsPart.Value)
                            {
                                count++;
                                if (part.Units == enum_Units.Inches)
                                {
                                    totalLength += part.Length;
                                }
                                else if (part.Units == enum_Units.Millimeters)
                                {
                                    totalLength += part.Length / 25.4m;
                                }
                            }
                        }
                        separatedPart.metadata.ItemCount = count;
                        // Rounded to three decimals with decimal banker's rounding.
                        separatedPart.metadata.TotalLength = Math.Round(totalLength, 3);
                    }
                }

                // The combined output lists parts first, then polygons.
                List<PS_JSON_BasePart> allParts = new List<PS_JSON_BasePart>();
                allParts.AddRange(processedParts);
                allParts.AddRange(processedPolygons);

                // The upload dialog receives the combined output string built with the connect key
                // and salt, the summary text, the cloud records, the file parts, the groups and
                // the key.
                using (Views.frmCloudUpload frmCloudUpload = new Views.frmCloudUpload(Controllers.APEXController.GetOutputString(allParts, Controllers.SettingsController.GetPSConnectEncryptionKey(), Controllers.SettingsController.GetPSConnectEncryptionSalt()), selected, projectParts, svcModels, separatedParts, Controllers.SettingsController.GetPSConnectEncryptionKey()))
                {
                    var helper = new System.Windows.Interop.WindowInteropHelper(frmCloudUpload);
                    if (!string.IsNullOrEmpty(Process.GetCurrentProcess().MainWindowTitle))
                    {
                        helper.Owner = Process.GetCurrentProcess().MainWindowHandle;
                    }

                    frmCloudUpload.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

                    frmCloudUpload.ShowDialog();

                    // When the upload dialog returns false, the same combined output is written to
                    // a file through SaveOutputFile.
                    if (frmCloudUpload.DialogResult == false)
                    {
                        Controllers.APEXController.SaveOutputFile(allParts, Controllers.SettingsController.GetPSConnectEncryptionKey(), Controllers.SettingsController.GetPSConnectEncryptionSalt());
                    }
                }
            }
            else
            {
                // Reached when nothing was collected or the merge steps left no parts.
                Utilities.ConfirmationViewUtility.DisplayConfirmationView("Nothing to Export, No compatible parts were found.  Select Pipe Assemblies.", MessageType.Warning, false, "", "");
            }
        }

        /// <summary>
        /// Export entry point for the current selection; it follows ExportZenbeRia_Assemblies step
        /// for step except that no summary text is built.
        /// </summary>
        internal static void ExportZenbeRia_Selection()
        {
            processedParts = new List<PS_JSON_Part>();
            processedHoles = new List<PS_JSON_Part>();
            processedPolygons = new List<PS_JSON_Polygon>();
            string selected = string.Empty;
            var standard = Helpers.PSUtils.GetProjectStandard();

            // selected is still empty here, so this block does not run and the upload dialog
            // receives an empty summary.
            if (!string.IsNullOrEmpty(selected))
            {
                selected = selected.Substring(0, selected.Length - 2);
            }

            using (ZenbeRia.Views.frmProgressBar progressBar = new ZenbeRia.Views.frmProgressBar("Selection"))
            {
                var progressHelper = new System.Windows.Interop.WindowInteropHelper(progressBar);

                if (!string.IsNullOrEmpty(Process.GetCurrentProcess().MainWindowTitle))
                {
                    progressHelper.Owner = Process.GetCurrentProcess().MainWindowHandle;
                }

                progressBar.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

                progressBar.ShowDialog();

                if (progressBar.DialogResult == false)
                {
                    return;
                }
            }

            // Uses the same merge order as the assembly export, for the same reasons.
            if (processedParts.Any() && SettingsController.psSettings.branchKeywords.Any())
            {
                processedParts = ProcessBranchExtensions(processedParts);
            }
            if (processedParts.Any() && processedParts.Where(x => x.PartEnd1.CutName == "Mitered Elbow" || x.PartEnd2.CutName == "Mitered Elbow").Any())
            {
                processedParts = ProcessMiteredExtensions(processedParts);
            }
            if (processedParts.Any() && SettingsController.psSettings.teeKeywords.Any())
            {
                processedParts = ProcessTeeConversions(processedParts);
            }
            if (processedParts.Any())
            {
                // Uses the same login rule as the assembly export: every run needs a fresh token.
                FenveRo.CloudController.token = string.Empty;

                if (!string.IsNullOrEmpty(SettingsController.psSettings.cloudEmail) && !string.IsNullOrEmpty(SettingsController.psSettings.cloudPassword))
                {
                    TraceLog.Info("ZenbeRia Cloud: Checking Credentials");

                    string response = string.Empty;
                    FenveRo.CloudController.CheckCredentials(SettingsController.psSettings.cloudEmail, SettingsController.psSettings.cloudPassword, out response);
                    TraceLog.Info("ZenbeRia Cloud: Credential Response: " + response);

                    if (string.IsNullOrEmpty(FenveRo.CloudController.token))
                    {
                        System.Windows.MessageBox.Show("Error logging in to ZenbeRia Cloud", "Error");
                    }
                }

                if (string.IsNullOrEmpty(FenveRo.CloudController.token))
                {
                    Utilities.ConfirmationViewUtility.DisplayConfirmationView("A valid ZenbeRia Portal Account is required to send data to any cloud platform. Set up a connection in Application Settings.", MessageType.Error, false, "Register for a ZenbeRia Portal Account", "https://portal.zenberia.example/account");
                    return;
                }

                foreach (var part in processedParts)
                {
                    part.MaterialType = part.MaterialType?.Replace("/", "_").Replace(@"\", "_");
                }

                var projectParts = GetProjectParts(processedParts);
                var svcModels = processedParts.Where(x => x.PartType == "FILE").ToList();

                List<Models.SeparatedCutList> separatedParts = new List<Models.SeparatedCutList>();
                var remainingParts = processedParts.Where(x => x.PartType != null && x.PartType != "CUT" && x.PartType != "FILE").ToList();

                // Grouping, shared non-cut parts and totals work as in the assembly export.
                foreach (var part in processedParts.Where(x => x.PartType == "CUT" || x.PartType == null).ToList())
                {
                    var existingSeparatedPart = separatedParts.Where(x => x.metadata.NominalSize == part.NominalSize && x.metadata.OuterDiameter == part.OuterDiameter && x.metadata.WallThickness == part.WallThickness && x.metadata.Material == part.MaterialType).FirstOrDefault();
                    if (existingSeparatedPart == null)
                    {
                        Models.SeparatedCutList newSeparatedPart = new Models.SeparatedCutList
                        {
                            metadata = new Models.StratusMetadata
                            {
                                NominalSize = part.NominalSize,
                                OuterDiameter = part.OuterDiameter,
                                WallThickness = part.WallThickness,
                                Material = part.MaterialType
                            },
                            parts = new List<PS_JSON_Part> { part }
                        };
                        newSeparatedPart.parts.AddRange(remainingParts);
                        separatedParts.Add(newSeparatedPart);
                    }
                    else
                    {
                        existingSeparatedPart.parts.Add(part);
                    }
                }

                foreach (var separatedPart in separatedParts)
                {
                    if (separatedPart.parts.Any())
                    {
                        separatedPart.data = Controllers.APEXController.GetOutputString(separatedPart.parts, Controllers.SettingsController.GetPSConnectEncryptionKey(), Controllers.SettingsController.GetPSConnectEncryptionSalt());

                        int count = 0;
                        decimal totalLength = 0;
                        foreach (var part in separatedPart.parts)
                        {
                            if (part.CreateAsPart.Value)
                            {
                                count++;
                                if (part.Units == enum_Units.Inches)
                                {
                                    totalLength += part.Length;
                                }
                                else if (part.Units == enum_Units.Millimeters)
                                {
                                    totalLength += part.Length / 25.4m;
                                }
                            }
                        }
                        separatedPart.metadata.ItemCount = count;
                        separatedPart.metadata.TotalLength = Math.Round(totalLength, 3);
                    }
                }

                List<PS_JSON_BasePart> allParts = new List<PS_JSON_BasePart>();
                allParts.AddRange(processedParts);
                allParts.AddRange(processedPolygons);

                // Receives the empty summary; the other arguments match the assembly export.
                using (Views.frmCloudUpload frmCloudUpload = new Views.frmCloudUpload(Controllers.APEXController.GetOutputString(allParts, Controllers.SettingsController.GetPSConnectEncryptionKey(), Controllers.SettingsController.GetPSConnectEncryptionSalt()), selected, projectParts, svcModels, separatedParts, Controllers.SettingsController.GetPSConnectEncryptionKey()))
                {
                    var helper = new System.Windows.Interop.WindowInteropHelper(frmCloudUpload);
                    if (!string.IsNullOrEmpty(Process.GetCurrentProcess().MainWindowTitle))
                    {
                        helper.Owner = Process.GetCurrentProcess().MainWindowHandle;
                    }

                    frmCloudUpload.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

                    frmCloudUpload.ShowDialog();

                    if (frmCloudUpload.DialogResult == false)
                    {
                        Controllers.APEXController.SaveOutputFile(allParts, Controllers.SettingsController.GetPSConnectEncryptionKey(), Controllers.SettingsController.GetPSConnectEncryptionSalt());
                    }
                }
            }
            else
            {
                Utilities.ConfirmationViewUtility.DisplayConfirmationView("Nothing to Export, No compatible parts were found.  Select Pipe Assemblies.", MessageType.Warning, false, "", "");
            }
        }

        /// <summary>
        /// Preview entry point for assemblies, with the same collection and merge steps as export
        /// but no login, grouping or upload. The combined parts are serialized to plain JSON with
        /// JsonConvert and shown together with partData.
        /// </summary>
        internal static void PreviewCutFile_Assemblies()
        {
            processedParts = new List<PS_JSON_Part>();
            processedHoles = new List<PS_JSON_Part>();
            processedPolygons = new List<PS_JSON_Polygon>();

            var standard = Helpers.PSUtils.GetProjectStandard();

            // Only the preview entry points reset partData, so the rows shown come from this run.
            partData = new List<Models.PropertyValue>();

            preview = true;
            using (ZenbeRia.Views.frmProgressBar progressBar = new ZenbeRia.Views.frmProgressBar("Spools"))
            {
                var progressHelper = new System.Windows.Interop.WindowInteropHelper(progressBar);

                if (!string.IsNullOrEmpty(Process.GetCurrentProcess().MainWindowTitle))
                {
                    progressHelper.Owner = Process.GetCurrentProcess().MainWindowHandle;
                }

                progressBar.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

                progressBar.ShowDialog();

                if (progressBar.DialogResult == false)
                {
                    return;
                }
            }

            // Merging runs in the same order as export, so the preview shows merged parts rather
            // than the raw pieces.
            if (processedParts.Any() && SettingsController.psSettings.branchKeywords.Any())
            {
                processedParts = ProcessBranchExtensions(processedParts);
            }

            if (processedParts.Any() && processedParts.Where(x => x.PartEnd1.CutName == "Mitered Elbow" || x.PartEnd2.CutName == "Mitered Elbow").Any())
            {
                processedParts = ProcessMiteredExtensions(processedParts);
            }
            if (processedParts.Any() && SettingsController.psSettings.teeKeywords.Any())
            {
                processedParts = ProcessTeeConversions(processedParts);
            }
            if (processedParts.Any())
            {
                List<PS_JSON_BasePart> allParts = new List<PS_JSON_BasePart>();
                allParts.AddRange(processedParts);
                allParts.AddRange(processedPolygons);

                // Material names are not rewritten before this point, so material text appears as
                // it was collected.
                using (ZenbeRia.Views.frmPreviewOutput frmpPreviewOutput = new ZenbeRia.Views.frmPreviewOutput(Newtonsoft.Json.JsonConvert.SerializeObject(allParts), partData))
                {
                    var helper = new System.Windows.Interop.WindowInteropHelper(frmpPreviewOutput);
                    if (!string.IsNullOrEmpty(Process.GetCurrentProcess().MainWindowTitle))
                    {
                        helper.Owner = Process.GetCurrentProcess().MainWindowHandle;
                    }

                    frmpPreviewOutput.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

                    frmpPreviewOutput.ShowDialog();
                }
            }
            else
            {
                System.Windows.MessageBox.Show("No compatible parts were found.", "Nothing to Export");
            }
        }

        /// <summary>
        /// Preview entry point for the selection; it matches PreviewCutFile_Assemblies apart from
        /// the progress dialog title and a warning logged when nothing is found.
        /// </summary>
        internal static void PreviewCutFile_Selection()
        {
            processedParts = new List<PS_JSON_Part>();
            processedHoles = new List<PS_JSON_Part>();
            processedPolygons = new List<PS_JSON_Polygon>();

            partData = new List<Models.PropertyValue>();

            preview = true;

            using (ZenbeRia.Views.frmProgressBar progressBar = new ZenbeRia.Views.frmProgressBar("Selection"))
            {
                var progressHelper = new System.Windows.Interop.WindowInteropHelper(progressBar);

                if (!string.IsNullOrEmpty(Process.GetCurrentProcess().MainWindowTitle))
                {
                    progressHelper.Owner = Process.GetCurrentProcess().MainWindowHandle;
                }

                progressBar.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

                progressBar.ShowDialog();

                if (progressBar.DialogResult == false)
                {
                    return;
                }
            }

            if (processedParts.Any() && SettingsController.psSettings.branchKeywords.Any())
            {
                processedParts = ProcessBranchExtensions(processedParts);
            }

            if (processedParts.Any() && processedParts.Where(x => x.PartEnd1.CutName == "Mitered Elbow" || x.PartEnd2.CutName == "Mitered Elbow").Any())
            {
                processedParts = ProcessMiteredExtensions(processedParts);
            }

            if (processedParts.Any() && SettingsController.psSettings.teeKeywords.Any())
            {
                processedParts = ProcessTeeConversions(processedParts);
            }

            if (processedParts.Any())
            {
                List<PS_JSON_BasePart> allParts = new List<PS_JSON_BasePart>();
                allParts.AddRange(processedParts);
                allParts.AddRange(processedPolygons);

                using (ZenbeRia.Views.frmPreviewOutput frmpPreviewOutput = new ZenbeRia.Views.frmPreviewOutput(Newtonsoft.Json.JsonConvert.SerializeObject(allParts), partData))
                {
                    var helper = new System.Windows.Interop.WindowInteropHelper(frmpPreviewOutput);
                    if (!string.IsNullOrEmpty(Process.GetCurrentProcess().MainWindowTitle))
                    {
                        helper.Owner = Process.GetCurrentProcess().MainWindowHandle;
                    }

                    frmpPreviewOutput.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

                    frmpPreviewOutput.ShowDialog();
                }
            }
            else
            {
                TraceLog.Warning("Nothing to Export");
                System.Windows.MessageBox.Show("No compatible parts were found.", "Nothing to Export");
            }
        }

        #endregion
    }
}
