/*
 * Exercises the local, model-side code paths: saving and loading settings with the cloud password
 * encrypted, encrypting the output string, and converting model beams and plates into PS_JSON
 * parts. It also covers resolving data map templates, applying branch keywords, listing project
 * parts with shared joints, and selecting an assembly in the model. Conversion tests build objects
 * with the ModelBuilder helpers, run Create, and read side results from static PS_JSON_Controller
 * collections. CutPart and Fitting build in-memory parts, so the branch and joint processing can
 * be tested without model objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Media.Media3D;
using Newtonsoft.Json;
using SydaNo;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using ZenbeRia.Controllers;
using ZenbeRia.Helpers;
using ZenbeRia.Models;
using Xunit;
using static ZenbeRia.Tests.ModelBuilder;

namespace ZenbeRia.Tests
{
    public class ZenbeRiaTests
    {
        /// <summary>
        /// xUnit runs this before every test, so each test starts on a new model.
        /// </summary>
        public ZenbeRiaTests()
        {
            NewModel();
        }

        [Fact]
        public void SettingsAreSavedWithTheCloudPasswordEncrypted()
        {
            // A fresh folder ensures that the Settings.txt read below is the file this save wrote.
            LocalPaths.psDocuments = TestEnvironment.NewFolder("settings");
            SettingsController.psSettings.cloudEmail = "ann@example.com";
            SettingsController.psSettings.cloudPassword = "secret";
            SettingsController.psSettings.dataMaps.Add(new DataMap { PS_JSON_Property = "Job", Project_Property = "Project.Name" });
            SettingsController.psSettings.hangerRodLengthsUnits = enum_Units.Millimeters;

            Assert.True(SettingsController.SaveSettings());
            string stored = File.ReadAllText(Path.Combine(LocalPaths.psDocuments, "Settings.txt"));
            // The plain password must not appear anywhere in the saved text.
            Assert.DoesNotContain("secret", stored);

            // Replacing the static settings first means the values asserted next can only have
            // come from the file.
            SettingsController.psSettings = new PSSettings();
            SettingsController.GetSettings();
            Assert.Equal("secret", SettingsController.psSettings.cloudPassword);
            Assert.Equal("Project.Name", SettingsController.psSettings.dataMaps.Single().Project_Property);
            Assert.Equal(enum_Units.Millimeters, SettingsController.psSettings.hangerRodLengthsUnits);
        }

        [Fact]
        public void TheOutputStringDecryptsToThePartsOnlyWithItsKey()
        {
            var parts = new List<PS_JSON_BasePart> { new PS_JSON_Part { Name = "Pipe 1", CADImportID = "G1" }, new PS_JSON_Polygon { Name = "Plate", Thickness = 10 } };
            string output = APEXController.GetOutputString(parts, SettingsController.GetPSConnectEncryptionKey(), SettingsController.GetPSConnectEncryptionSalt());

            string json = APEXController.DecryptString(output, SettingsController.GetPSConnectEncryptionKey(), SettingsController.GetPSConnectEncryptionSalt());
            // The decrypted text equals the parts serialized with nulls ignored, so the output
            // omits every null field.
            Assert.Equal(JsonConvert.SerializeObject(parts, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }), json);
            // ThrowsAny also accepts exceptions derived from CryptographicException, because
            // decrypting with the wrong key may fail in several ways.
            Assert.ThrowsAny<CryptographicException>(() => APEXController.DecryptString(output, "another key", SettingsController.GetPSConnectEncryptionSalt()));
        }

        [Fact]
        public void APipeInAMetricModelIsACutPart()
        {
            Beam pipe = Beam("PIPE", new Point(0, 0, 0), new Point(1000, 0, 0));
            PS_JSON_Controller.preview = true;

            PS_JSON_Part part = Assert.Single(Create(pipe));
            Assert.Equal(pipe.Identifier.GUID.ToString(), part.CADImportID);
            Assert.Equal("PIPE", part.Name);
            Assert.Equal("A106", part.MaterialType);
            Assert.Equal("PIPE SP 1", part.PartSpoolID);
            Assert.Equal(enum_Units.Millimeters, part.Units);
            Assert.Equal(60.3m, part.OuterDiameter);
            Assert.Equal(3.9m, part.WallThickness);
            Assert.True(part.CreateAsPart);
            Assert.Equal("CUT", part.PartType);
            Assert.Equal(1000m, part.Length);
            foreach (PS_JSON_PartEnd end in new[] { part.PartEnd1, part.PartEnd2 })
            {
                Assert.Equal("End Cut", end.CutName);
                Assert.Equal(enum_CutType.Straight, end.CutType);
            }
            // partData holds the raw model values as strings, here in millimetres: length 1000 and
            // diameter 60.3.
            Assert.Contains(PS_JSON_Controller.partData, x => x.Property == "Report.LENGTH" && x.Value == "1000");
            Assert.Contains(PS_JSON_Controller.partData, x => x.Property == "Profile.DIAMETER" && x.Value == "60.3");
        }

        [Fact]
        public void APipeInAnImperialModelIsInInches()
        {
            // Worked example: 254 mm on both Y and Z gives an end at (0,10,10) in inches. The
            // length is sqrt(10²+10²) = 14.142, the diameter is 60.3/25.4 ≈ 2.374, and the wall is
            // 3.9/25.4 ≈ 0.1535.
            NewModel(imperial: true);
            Beam pipe = Beam("PIPE", new Point(0, 0, 0), new Point(0, 254, 254));

            PS_JSON_Part part = Assert.Single(Create(pipe));
            Assert.Equal(enum_Units.Inches, part.Units);
            Assert.Equal(2.374m, part.OuterDiameter);
            Assert.Equal(0.1535m, part.WallThickness);
            Assert.Equal(new Point3D(0, 10, 10).ToString(), part.PartEnd2.EndPoint.ToString());
            Assert.Equal(14.142m, part.Length);
        }

        [Fact]
        public void APlateIsAPolygonAndOtherObjectsGiveNothing()
        {
            var plate = new ContourPlate { Name = "PLATE" };
            plate.Profile.ProfileString = "PL12.5";
            foreach (var point in new[] { new Point(0, 0, 0), new Point(100, 0, 0), new Point(100, 50, 0) })
                plate.AddContourPoint(new ContourPoint(point, null));
            plate.Insert();
            Beam angle = Beam("ANGLE", new Point(0, 0, 0), new Point(500, 0, 0), profile: "L50*5");

            // Create returns no cut parts here. The plate is collected in processedPolygons, and
            // the angle appears in neither collection.
            Assert.Empty(Create(plate, angle));
            PS_JSON_Polygon polygon = Assert.Single(PS_JSON_Controller.processedPolygons);
            // The thickness comes from the PL12.5 profile string, and the points keep their
            // insertion order.
            Assert.Equal(12.5m, polygon.Thickness);
            Assert.Equal(new[] { "0,0,0", "100,0,0", "100,50,0" }, polygon.Points.Select(x => x.ToString()));
        }

        [Fact]
        public void AMapTemplateJoinsSeveralPropertiesAndText()
        {
            // Of the three maps, the expected result shows that only the lowercase "job" template
            // is applied to a request for "Job". Each bracketed name is replaced by its property
            // value, and the literal "-", "/" and " x" are kept, which gives "Plant-SP/A106 x".
            SettingsController.psSettings.dataMaps.Add(new DataMap { PS_JSON_Property = "Job", Project_Property = "[User.MISSING]" });
            SettingsController.psSettings.dataMaps.Add(new DataMap { PS_JSON_Property = "job", Project_Property = "[Project.Name]-[AssemblyNumber.Prefix]/[Material.MaterialString] x" });
            SettingsController.psSettings.dataMaps.Add(new DataMap { PS_JSON_Property = "Job", Project_Property = "Name" });
            var properties = new List<PropertyValue>
            {
                new PropertyValue { Property = "Project.Name", Value = "Plant" },
                new PropertyValue { Property = "AssemblyNumber.Prefix", Value = "SP" },
                new PropertyValue { Property = "Material.MaterialString", Value = "A106" },
                new PropertyValue { Property = "Name", Value = "PIPE" }
            };

            Assert.Equal("Plant-SP/A106 x", PS_JSON_Controller.GetCustomMapData("Job", properties));
            // A name with no map gives an empty string, not null.
            Assert.Equal(string.Empty, PS_JSON_Controller.GetCustomMapData("Customer", properties));
        }

        /// <summary>
        /// Builds an in-memory straight pipe with a 3.9 wall and an End Cut at each end, marked as
        /// a created CUT part.
        /// </summary>
        private static PS_JSON_Part CutPart(string id, Point3D start, Point3D end, string name = "PIPE", string notes = "")
        {
            return new PS_JSON_Part
            {
                CADImportID = id, Name = name, Notes = notes, CreateAsPart = true, PartType = "CUT", Units = enum_Units.Millimeters, WallThickness = 3.9m,
                PartEnd1 = new PS_JSON_PartEnd { EndPoint = start, CutName = "End Cut" },
                PartEnd2 = new PS_JSON_PartEnd { EndPoint = end, CutName = "End Cut" }
            };
        }

        /// <summary>
        /// Same geometry as CutPart, but with no part flag, a zero wall and an optional type, so
        /// the processing code can tell it apart from pipe.
        /// </summary>
        private static PS_JSON_Part Fitting(string id, Point3D start, Point3D end, string name, string partType = null)
        {
            PS_JSON_Part part = CutPart(id, start, end, name);
            part.CreateAsPart = false;
            part.PartType = partType;
            part.WallThickness = 0;
            return part;
        }

        [Fact]
        public void BranchKeywordsMakeSaddlesAndExtensions()
        {
            // A keyword with Extend false turns a matching fitting into a part. A keyword with
            // Extend true instead removes the fitting and stretches the adjoining pipe.
            SettingsController.psSettings.branchKeywords.Add(new BranchKeyword { Keyword = "saddle", Extend = false });
            SettingsController.psSettings.branchKeywords.Add(new BranchKeyword { Keyword = "olet", Extend = true });
            var pipe = CutPart("P1", new Point3D(0, 0, 0), new Point3D(100, 0, 0));
            var saddle = Fitting("S1", new Point3D(100, 0, 0), new Point3D(100, 50, 0), "SADDLE 2\"");
            var extension = Fitting("E1", new Point3D(0, 0, 0), new Point3D(-30, 0, 0), "WELDOLET");

            List<PS_JSON_Part> parts = PS_JSON_Controller.ProcessBranchExtensions(new List<PS_JSON_Part> { pipe, saddle, extension });

            // The weldolet is dropped from the list, and "SADDLE 2\"" matches "saddle" despite the
            // different case.
            Assert.Equal(new[] { "P1", "S1" }, parts.Select(x => x.CADImportID));
            Assert.True(saddle.CreateAsPart);
            // The saddle takes the wall thickness of 3.9, the same value as the pipe.
            Assert.Equal(3.9m, saddle.WallThickness);
            // The pipe's start moves from 0 to -30, which is the far end of the removed extension.
            Assert.Equal(new Point3D(-30, 0, 0).ToString(), pipe.PartEnd1.EndPoint.ToString());
        }

        [Fact]
        public void AJointThatTwoPartsNameIsListedOnce()
        {
            var pipe1 = CutPart("P1", new Point3D(0, 0, 0), new Point3D(100, 0, 0));
            var pipe2 = CutPart("P2", new Point3D(100, 0, 0), new Point3D(200, 0, 0));
            var flange = Fitting("F1", new Point3D(200, 0, 0), new Point3D(210, 0, 0), "FLANGE", "FLANGE");
            pipe1.PartEnd2.Joint = new PS_JSON_Joint { MateCADImportID = "W1", JointType = enum_JointType.Weld };
            pipe2.PartEnd1.Joint = new PS_JSON_Joint { MateCADImportID = "W1", JointType = enum_JointType.Weld };

            var projectParts = PS_JSON_Controller.GetProjectParts(new List<PS_JSON_Part> { pipe1, pipe2, flange });

            // Weld W1 is named by both pipe ends but is listed once, between P1 and P2. The flange
            // keeps its own PartType as its type.
            Assert.Equal(new[] { "P1:CUT", "W1:WELD", "P2:CUT", "F1:FLANGE" }, projectParts.Select(x => x.CADImportID + ":" + x.part_type));
        }

        [Fact]
        public void LocateElementsSelectsTheSpoolInTheModel()
        {
            Beam pipe = Beam("PIPE", new Point(0, 0, 0), new Point(1000, 0, 0));
            string assemblyId = pipe.GetAssembly().Identifier.GUID.ToString();

            // The assembly is found by its GUID string and must be the same object as the pipe's
            // assembly.
            Assert.Same(pipe.GetAssembly(), AssemblyDataController.GetAssembly(assemblyId));
            AssemblyDataController.SetSelection(assemblyId);
            // Reading the selection back from the model UI confirms that SetSelection selected
            // exactly that one assembly.
            Assert.Same(pipe.GetAssembly(), new Tekla.Structures.Model.UI.ModelObjectSelector().GetSelectedObjects().Cast<ModelObject>().Single());
        }
    }
}
