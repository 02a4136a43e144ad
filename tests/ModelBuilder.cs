/*
 * Resets the program's static state and builds Tekla model objects for the fitting tests. Tests
 * call NewModel first, then insert parts with Beam, group them with Spool, and turn objects into
 * PS_JSON_Part records with Create.
 */
using System.Collections.Generic;
using System.Linq;
using SydaNo;
using Tekla.Structures;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using ZenbeRia.Controllers;
using ZenbeRia.Models;

namespace ZenbeRia.Tests
{
    /// <summary>
    /// Builds a model in the Tekla stand-in the way an Open API client does, and resets the program's state.
    /// </summary>
    public static class ModelBuilder
    {
        /// <summary>
        /// NewModel registers this profile in the catalog with DIAMETER 60.3 and PLATE_THICKNESS
        /// 3.9. Tests that expect 60.3 rely on that entry.
        /// </summary>
        public const string PipeProfile = "PD60.3*3.9";

        public static void NewModel(bool imperial = false)
        {
            var model = new Model();
            // The selection is copied to a list before deleting, so objects are not removed from
            // the sequence being walked.
            foreach (ModelObject item in model.GetModelObjectSelector().GetAllObjectsWithType(new[] { typeof(ModelObject) }).Cast<ModelObject>().ToList())
                item.Delete();
            // This option sets the model's unit mode, and the imperial tests expect inch values
            // from it.
            TeklaStructuresSettings.SetAdvancedOption("XS_IMPERIAL", imperial);
            Program.model = model;
            SettingsController.psSettings = new PSSettings();
            // These static controller fields are replaced so that data from an earlier test is not
            // carried over.
            PS_JSON_Controller.preview = false;
            PS_JSON_Controller.partData = new List<PropertyValue>();
            PS_JSON_Controller.processedPolygons = new List<PS_JSON_Polygon>();
            // The catalog is not cleared with the model, so the profile is inserted only while the
            // catalog has no profile items.
            if (!new CatalogHandler().GetLibraryProfileItems().MoveNext())
            {
                var profile = new LibraryProfileItem { ProfileName = PipeProfile };
                profile.aProfileItemParameters.Add(new ProfileItemParameter { Property = "DIAMETER", Value = 60.3 });
                profile.aProfileItemParameters.Add(new ProfileItemParameter { Property = "PLATE_THICKNESS", Value = 3.9 });
                profile.Insert();
            }
        }

        public static Beam Beam(string name, Point start, Point end, string profile = PipeProfile, string material = "A106")
        {
            var beam = new Beam(start, end) { Name = name };
            beam.Profile.ProfileString = profile;
            beam.Material.MaterialString = material;
            beam.AssemblyNumber.Prefix = "SP";
            beam.AssemblyNumber.StartNumber = 1;
            beam.Insert();
            return beam;
        }

        public static Assembly Spool(params Part[] parts)
        {
            // The assembly of the first part receives all the others, so that first part stays its
            // main part.
            Assembly assembly = parts[0].GetAssembly();
            foreach (Part part in parts.Skip(1))
                assembly.Add(part);
            // Modify commits the added secondaries to the assembly.
            assembly.Modify();
            return assembly;
        }

        public static List<PS_JSON_Part> Create(params ModelObject[] objects)
        {
            // SelectMany is used because CreatePart can return no part (a flange without
            // captureFittingData) or several (a strut rule with a count).
            return objects.SelectMany(x => PS_JSON_Controller.CreatePart(x)).ToList();
        }
    }
}
