/*
 * Checks how Tekla beams become PS_JSON_Part records through PS_JSON_Controller.CreatePart, and
 * how the later passes reshape those lists: tee conversion, the mitered-elbow merge and the
 * project-part listing. Each test first adds the settings it needs to the static
 * SettingsController.psSettings, then inserts beams and spools, creates the parts and asserts on
 * them. The constructor calls NewModel, which empties the model and replaces the settings and
 * controller lists. Most parts lie along the X axis, so expected lengths and end points follow
 * directly from the coordinates.
 */
using System.Collections.Generic;
using System.Linq;
using SydaNo;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using ZenbeRia.Controllers;
using ZenbeRia.Models;
using Xunit;
using static ZenbeRia.Tests.ModelBuilder;

namespace ZenbeRia.Tests
{
    public class FittingTests
    {
        public FittingTests()
        {
            // xUnit builds a new class instance for every test, so this runs before each one.
            // Without it, keywords, data maps and filters added to the static settings by one test
            // would carry into the next.
            NewModel();
        }

        [Fact]
        public void ATeeSpoolBecomesOneRunAndABranchCutToIt()
        {
            SettingsController.psSettings.teeKeywords.Add(new TeeKeyword { Keyword = "tee" });
            // The run is split at the tee, which spans 1000 to 1120 with its middle at 1060. The
            // branch stands at x 1060 and starts 60 off the run axis, so it is 900 - 60 = 840 long
            // as drawn.
            Beam run1 = Beam("PIPE", new Point(0, 0, 0), new Point(1000, 0, 0));
            Beam tee = Beam("TEE 2\"", new Point(1000, 0, 0), new Point(1120, 0, 0));
            Beam run2 = Beam("PIPE", new Point(1120, 0, 0), new Point(2000, 0, 0));
            Beam branch = Beam("PIPE", new Point(1060, 60, 0), new Point(1060, 900, 0));
            // Run1 is the first part, so its assembly holds the other three and run1 is the main
            // part read below.
            Assembly spool = Spool(run1, tee, run2, branch);

            // Reads the spool the way an assembly is walked: the main part first, then every
            // secondary. Each object goes through CreatePart, which can yield zero, one or several
            // parts.
            List<PS_JSON_Part> parts = Create(spool.GetMainPart()).Concat(spool.GetSecondaries().Cast<ModelObject>().SelectMany(PS_JSON_Controller.CreatePart)).ToList();
            PS_JSON_Part teePart = parts.Single(x => x.CADImportID == tee.Identifier.GUID.ToString());
            // CreateAsPart false keeps the tee as a fitting record rather than a part to cut.
            Assert.False(teePart.CreateAsPart);
            Assert.Equal("TEE", teePart.PartType);
            // The branch point stored on the tee's first end is the branch pipe's own start
            // (1060,60,0), not its foot on the run axis.
            Assert.Equal("1060,60,0", ((ModelData)teePart.PartEnd1.ModelData).BranchPoint.ToString());

            // The pass drops the tee and merges run1 and run2 into one part from 0 to 2000. It
            // also moves the branch start onto the run axis at (1060,0,0), so the branch grows
            // from 840 to 900.
            parts = PS_JSON_Controller.ProcessTeeConversions(parts);

            // Four parts go in and two come out: the merged run and the branch.
            Assert.Equal(2, parts.Count);
            PS_JSON_Part run = parts.Single(x => x.CADImportID == run1.Identifier.GUID.ToString());
            Assert.Equal(2000m, run.Length);
            PS_JSON_Part branchPart = parts.Single(x => x.CADImportID == branch.Identifier.GUID.ToString());
            Assert.Equal("1060,0,0", branchPart.PartEnd1.EndPoint.ToString());
            Assert.Equal(900m, branchPart.Length);
        }

        [Fact]
        public void ATeeWhoseBranchIsInAnotherSpoolLeavesTheRunWhole()
        {
            SettingsController.psSettings.teeKeywords.Add(new TeeKeyword { Keyword = "tee" });
            Beam run1 = Beam("PIPE", new Point(0, 0, 0), new Point(1000, 0, 0));
            Beam tee = Beam("TEE 2\"", new Point(1000, 0, 0), new Point(1120, 0, 0));
            Beam run2 = Beam("PIPE", new Point(1120, 0, 0), new Point(2000, 0, 0));
            // The branch pipe is left out of this spool and stays in its own single-part assembly.
            Spool(run1, tee, run2);
            Beam("PIPE", new Point(1060, 60, 0), new Point(1060, 900, 0));

            // Only the three run-side parts are passed in. The tee is still removed and the two
            // runs are merged, so exactly one part comes back.
            PS_JSON_Part run = Assert.Single(PS_JSON_Controller.ProcessTeeConversions(Create(run1, tee, run2)));
            Assert.Equal("2000,0,0", run.PartEnd2.EndPoint.ToString());
            Assert.Equal(2000m, run.Length);
        }

        [Fact]
        public void AMiteredElbowSegmentJoinsThePipeBesideIt()
        {
            // This filter keeps only parts whose Length is above zero. The pipe (1000), the
            // segment (100) and the next pipe (800) all pass it.
            SettingsController.psSettings.dataFilters.Add(new DataFilter { PS_JSON_Property = "Length", Operation = "Greater Than", PropertyValue = "0" });
            Beam pipe = Beam("PIPE", new Point(0, 0, 0), new Point(1000, 0, 0));
            Beam segment = Beam("ELBOW", new Point(1000, 0, 0), new Point(1100, 0, 0));
            Beam next = Beam("PIPE", new Point(1100, 0, 0), new Point(1100, 800, 0));
            // The user property is mapped to ElbowMitered on the next line. With it, the elbow is
            // read as a mitered segment and made a real part, which an unmapped elbow would not
            // be.
            segment.SetUserProperty("MITERED", 1);
            SettingsController.psSettings.dataMaps.Add(new DataMap { PS_JSON_Property = "ElbowMitered", Project_Property = "User.MITERED" });
            Spool(pipe, segment, next);

            List<PS_JSON_Part> parts = Create(pipe, segment, next);
            // CreatePart results keep the order of Create's arguments, so index 1 is the segment.
            PS_JSON_Part miter = parts[1];
            Assert.True(miter.CreateAsPart);
            Assert.Equal("Mitered Elbow", miter.PartEnd1.CutName);
            Assert.Equal(enum_CutType.Miter, miter.PartEnd2.CutType);
            Assert.Equal(90m, miter.PartEnd1.Mate1Angle);
            // The next pipe turns 90 degrees into the Y direction, and the segment's second end is
            // expected as a 45 degree miter, half that turn.
            Assert.Equal(45m, miter.PartEnd2.Mate1Angle);

            // The segment is folded into the pipe before it, and the list shrinks from three parts
            // to two.
            parts = PS_JSON_Controller.ProcessMiteredExtensions(parts);

            Assert.Equal(2, parts.Count);
            // The pipe takes over the segment's own end-2 object (same reference), so its end now
            // carries the miter.
            Assert.Same(miter.PartEnd2, parts[0].PartEnd2);
            // 1000 of pipe plus the 100 segment gives 1100.
            Assert.Equal(1100m, parts[0].Length);
        }

        [Fact]
        public void TwoWeldedPipesGiveOneWeldPart()
        {
            SettingsController.psSettings.captureWeldData = true;
            Beam pipe1 = Beam("PIPE", new Point(0, 0, 0), new Point(1000, 0, 0));
            Beam pipe2 = Beam("PIPE", new Point(1000, 0, 0), new Point(2000, 0, 0));
            // The weld is placed where the two pipes meet, at (1000,0,0).
            var weld = new Weld { MainObject = pipe1, SecondaryObject = pipe2 };
            weld.Insert();

            List<PS_JSON_Part> parts = Create(pipe1, pipe2);
            // The free end at the origin touches no weld, so it has no joint.
            Assert.Null(parts[0].PartEnd1.Joint);
            // Both touching ends point at the weld's GUID, not at the other pipe.
            Assert.Equal(weld.Identifier.GUID.ToString(), parts[0].PartEnd2.Joint.MateCADImportID);
            Assert.Equal(weld.Identifier.GUID.ToString(), parts[1].PartEnd1.Joint.MateCADImportID);
            Assert.Equal("1000,0,0", parts[1].PartEnd1.Joint.EndPoint1.ToString());
            // The joint diameter comes from the DIAMETER catalog parameter that NewModel registers
            // for the default pipe profile.
            Assert.Equal(60.3m, parts[1].PartEnd1.Joint.Diameter);

            var projectParts = PS_JSON_Controller.GetProjectParts(parts);
            // Two pipes give three rows: a CUT for each pipe and a single WELD between them,
            // although the weld sits on an end of each pipe.
            Assert.Equal(new[] { "CUT", "WELD", "CUT" }, projectParts.Select(x => x.part_type));
        }

        [Fact]
        public void WithoutCaptureWeldDataNoJointIsSet()
        {
            Beam pipe1 = Beam("PIPE", new Point(0, 0, 0), new Point(1000, 0, 0));
            Beam pipe2 = Beam("PIPE", new Point(1000, 0, 0), new Point(2000, 0, 0));
            new Weld { MainObject = pipe1, SecondaryObject = pipe2 }.Insert();

            // NewModel leaves captureWeldData at its default, and the welded second end stays
            // without a joint.
            Assert.Null(Assert.Single(Create(pipe1)).PartEnd2.Joint);
        }

        [Fact]
        public void AStrutRuleMakesSeveralStruts()
        {
            // Imperial mode makes results come back in inches: the 609.6 mm strut is 24 inches
            // long.
            NewModel(imperial: true);
            Beam strut = Beam("STRUT", new Point(0, 0, 0), new Point(0, 0, 609.6), profile: "C41");
            strut.SetUserProperty("STRUT", "1-5/8");
            SettingsController.psSettings.dataMaps.Add(new DataMap { PS_JSON_Property = "StrutSize", Project_Property = "User.STRUT" });
            SettingsController.psSettings.strutLengthFormula = "[StrutLength] - 1";
            // "1-5/8" does not equal "2", so this rule does not match. The Contains rule below
            // matches on "5/8" and asks for two struts.
            SettingsController.psSettings.strutRules.Add(new StrutRule { Property = "StrutSize", Operation = "Equals", PropertyValue = "2", Count = 5 });
            SettingsController.psSettings.strutRules.Add(new StrutRule { Property = "StrutSize", Operation = "Contains", PropertyValue = "5/8", Count = 2 });

            List<PS_JSON_Part> parts = Create(strut);

            string id = strut.Identifier.GUID.ToString();
            // The first strut keeps the beam's GUID, and the copy gets the GUID with "-2"
            // appended.
            Assert.Equal(new[] { id, id + "-2" }, parts.Select(x => x.CADImportID));
            // The formula is applied to the length in inches: 24 - 1 = 23.
            Assert.All(parts, x => Assert.Equal(23m, x.StrutLength));
        }

        [Fact]
        public void RoundUpLengthensAHangerRod()
        {
            NewModel(imperial: true);
            // In imperial mode, 254 mm is a 10 inch rod.
            Beam rod = Beam("ROD", new Point(0, 0, 0), new Point(0, 0, 254), profile: "D10");
            rod.SetUserProperty("ROD", 0.375);
            SettingsController.psSettings.dataMaps.Add(new DataMap { PS_JSON_Property = "RodDiameter1", Project_Property = "User.ROD" });
            SettingsController.psSettings.roundUpHangerLengths = true;
            SettingsController.psSettings.hangerRodLengths = 12;

            PS_JSON_Part part = Assert.Single(Create(rod));
            // The 10 inch rod comes back 24 inches long.
            Assert.Equal(24m, part.RodLength1);
            Assert.Equal("0,0,-7", part.PartEnd1.EndPoint.ToString());
            // The added length is shared equally between the two ends: 7 below 0 and 7 above 10,
            // so the midpoint stays at 5.
            Assert.Equal("0,0,17", part.PartEnd2.EndPoint.ToString());
        }

        [Fact]
        public void RoundUpInAMetricModelStepsByTheInchLength()
        {
            Beam rod = Beam("ROD", new Point(0, 0, 0), new Point(0, 0, 1000), profile: "D10");
            rod.SetUserProperty("ROD", 10);
            SettingsController.psSettings.dataMaps.Add(new DataMap { PS_JSON_Property = "RodDiameter1", Project_Property = "User.ROD" });
            SettingsController.psSettings.roundUpHangerLengths = true;
            SettingsController.psSettings.hangerRodLengths = 6;

            // 1219.2 mm is exactly 48 inches, a multiple of the 6 inch step. The step is taken in
            // inches in a metric model, and the result is given back in mm.
            Assert.Equal(1219.2m, Assert.Single(Create(rod)).RodLength1);
        }

        [Fact]
        public void APlainFittingIsMadeOnlyWithCaptureFittingData()
        {
            Beam flange = Beam("Flange WN", new Point(0, 0, 0), new Point(50, 0, 0));
            // A flange with default settings yields no part at all.
            Assert.Empty(Create(flange));

            SettingsController.psSettings.captureFittingData = true;
            PS_JSON_Part part = Assert.Single(Create(flange));
            Assert.False(part.CreateAsPart);
            Assert.Equal("FLANGE", part.PartType);
            // The outer diameter comes from the catalog profile's DIAMETER.
            Assert.Equal(60.3m, part.OuterDiameter);
        }

        [Fact]
        public void AKeywordMakesAFittingWithoutAKind()
        {
            // "olet" is found inside the name "Weldolet".
            SettingsController.psSettings.branchKeywords.Add(new BranchKeyword { Keyword = "olet" });
            Beam olet = Beam("Weldolet", new Point(0, 0, 0), new Point(0, 50, 0));

            PS_JSON_Part part = Assert.Single(Create(olet));
            Assert.False(part.CreateAsPart);
            // The keyword makes the beam a fitting record but assigns no PartType.
            Assert.Null(part.PartType);
        }
    }
}
