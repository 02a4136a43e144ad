/*
 * Tests how capture settings shape the parts that ModelBuilder.Create builds from model beams.
 * Each test starts from NewModel and adds entries to the static lists in
 * SettingsController.psSettings: data maps, data filters and end conditions. It then builds pipes
 * with Pipe and checks the PS_JSON_Part items that come back. Data maps copy model properties into
 * part fields, and filters decide which beams yield a part at all. End conditions supply bevel
 * angle and root gap for each pipe end, chosen by prep, material and size, with units converted
 * between the condition's standard and the model.
 */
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
    public class CaptureSettingsTests
    {
        public CaptureSettingsTests()
        {
            // xUnit builds a new instance for every test, so each test begins with its own
            // NewModel call before it adds settings.
            NewModel();
        }

        /// <summary>
        /// Every pipe runs 1000 along X and has PREP set to BW and SIZE set to 2. The tests below
        /// rely on that length in the number filters and on that prep in the end condition rows.
        /// </summary>
        private static Beam Pipe(string name = "PIPE", string material = "A106")
        {
            Beam pipe = Beam(name, new Point(0, 0, 0), new Point(1000, 0, 0), material: material);
            pipe.SetUserProperty("PREP", "BW");
            pipe.SetUserProperty("SIZE", "2");
            return pipe;
        }

        private static void Map(string jsonProperty, string projectProperty)
        {
            // These helpers add to static settings lists, so every entry a test adds takes part in
            // each later Create call within that test.
            SettingsController.psSettings.dataMaps.Add(new DataMap { PS_JSON_Property = jsonProperty, Project_Property = projectProperty });
        }

        private static void Filter(string property, string operation, string value, bool exclude)
        {
            SettingsController.psSettings.dataFilters.Add(new DataFilter { PS_JSON_Property = property, Operation = operation, PropertyValue = value, Exclude = exclude });
        }

        [Fact]
        public void DataMapsFillPropertiesConvertedToTheirType()
        {
            Beam pipe = Pipe();
            pipe.SetUserProperty("JOB", "J-12");
            pipe.SetUserProperty("ROD", 0.375);
            // Bracketed tokens inside the template are replaced and the text around them is kept,
            // so JOB J-12 and material A106 give "J-12 / A106".
            Map("Job", "[User.JOB] / [Report.MATERIAL]");
            // A bare property path with no brackets fills a decimal field with the number
            // converted to that type, so 0.375 becomes 0.375m.
            Map("RodLength2", "User.ROD");
            // A mapped property that the beam does not have gives an empty string, not null.
            Map("Notes", "User.MISSING");

            PS_JSON_Part part = Assert.Single(ModelBuilder.Create(pipe));
            Assert.Equal("J-12 / A106", part.Job);
            Assert.Equal(0.375m, part.RodLength2);
            Assert.Equal(string.Empty, part.Notes);
        }

        [Theory]
        [InlineData("Less Than", "1000.01", true)]
        [InlineData("Greater Than", "999.9", true)]
        [InlineData("Greater Than", "abc", false)]
        public void NumberFiltersCompareNumbers(string operation, string value, bool kept)
        {
            Beam pipe = Pipe();
            Filter("Length", operation, value, false);
            // The pipe is 1000 long. It is kept under Less Than 1000.01 and under Greater Than
            // 999.9, and dropped when the filter value "abc" is not a number.
            Assert.Equal(kept, ModelBuilder.Create(pipe).Any());
        }

        [Theory]
        [InlineData("Equals", "a106", true)]
        [InlineData("Does Not Equal", "A53", true)]
        [InlineData("Contains", "10", true)]
        [InlineData("Does Not Contain", "a1", false)]
        public void TextFiltersCompareTextIgnoringCase(string operation, string value, bool kept)
        {
            Beam pipe = Pipe();
            Filter("MaterialType", operation, value, false);
            // The material is A106. "a106" equals it when case is ignored, it contains "10", and
            // it does contain "a1" when case is ignored, so the last row drops the part.
            Assert.Equal(kept, ModelBuilder.Create(pipe).Any());
        }

        [Fact]
        public void ExcludeFiltersLeaveOutAndIncludeFiltersMustAllHold()
        {
            Beam kept = Pipe("PIPE 1");
            Beam excluded = Pipe("PIPE 2");
            Beam otherMaterial = Pipe("PIPE 3", material: "SS316");
            Filter("Name", "Contains", "2", true);
            Filter("MaterialType", "Equals", "A106", false);
            Filter("Name", "Contains", "pipe", false);

            // PIPE 2 fails the exclude filter because its name contains "2". PIPE 3 fails the
            // include filter on material. PIPE 1 passes both include filters, and "pipe" matches
            // its name only when case is ignored.
            Assert.Equal(new[] { "PIPE 1" }, ModelBuilder.Create(kept, excluded, otherMaterial).Select(x => x.Name));
        }

        private static void Condition(string condition, string material, string min, string max, string standard, double bevel, double gap)
        {
            // Blank Material, MinSize or MaxSize fields place no limit on a row. Standard names
            // the unit that the sizes and root gap are given in.
            SettingsController.psSettings.endConditions.Add(new EndCondition { Condition = condition, Material = material, MinSize = min, MaxSize = max, Standard = standard, BevelAngle = bevel, RootGap = gap });
        }

        [Fact]
        public void EndConditionsAreChosenByPrepMaterialAndSize()
        {
            // End 1 takes its prep from PREP (BW). End 2 takes its prep from END2, which is set to
            // FLG at 108.
            Map("PipeEndPrep", "User.PREP");
            Map("EndPrep2", "User.END2");
            Condition("SW", "", "", "", "mm", 10, 1);
            Condition("BW", "SS316", "", "", "mm", 20, 2);
            Condition("BW", "", "70", "", "mm", 30, 3);
            // The SW row has the wrong prep and the SS316 row the wrong material. The 70 minimum
            // row is passed over, while this row matches A106 despite case, so the part's size
            // sits from 50 to 61 mm. The catch-all BW row at 104 would also fit, yet this row's
            // values are the ones used.
            Condition("BW", "a106", "50", "61", "mm", 37.5, 1.6);
            Condition("BW", "", "", "", "mm", 45, 4);
            Condition("FLG", "", "", "", "in", 15, 0.0625);

            Beam pipe = Pipe();
            pipe.SetUserProperty("END2", "FLG");
            PS_JSON_Part part = Assert.Single(ModelBuilder.Create(pipe));

            Assert.Equal(37.5m, part.PartEnd1.BevelAngle);
            Assert.Equal(1.6m, part.PartEnd1.RootGap);
            Assert.Equal(15m, part.PartEnd2.BevelAngle);
            // The FLG row is given in inches and the model is metric, so its root gap of 0.0625 in
            // becomes 0.0625 × 25.4 = 1.5875 mm, while the 15 degree bevel passes through
            // unchanged.
            Assert.Equal(1.5875m, part.PartEnd2.RootGap);
        }

        [Fact]
        public void TheSizeIsTheNominalSizeReadInTheConditionsStandard()
        {
            // The model is imperial, and NominalSize 2 is read as 2 in, or 50.8 mm, when it is
            // compared against an mm row.
            NewModel(imperial: true);
            Map("PipeEndPrep", "User.PREP");
            Map("NominalSize", "User.SIZE");
            Condition("BW", "", "", "1.5", "in", 10, 0.1);
            Condition("BW", "", "40", "60", "mm", 20, 2);
            // The 1.5 maximum row fails because 2 > 1.5. The 40–60 mm row fits 50.8 mm and gives
            // bevel 20, and its 2 mm gap becomes 2 / 25.4 ≈ 0.0787 in. The 1.5–3 in row would also
            // fit but is not the one used.
            Condition("BW", "", "1.5", "3", "in", 30, 0.125);

            PS_JSON_Part part = Assert.Single(ModelBuilder.Create(Pipe()));
            Assert.Equal(20m, part.PartEnd1.BevelAngle);
            Assert.Equal(0.0787m, part.PartEnd1.RootGap);
        }

        [Fact]
        public void NoConditionFitsNoneIsChosen()
        {
            Map("PipeEndPrep", "User.PREP");
            Condition("BW", "SS316", "", "", "mm", 20, 2);
            Condition("BW", "", "", "2", "in", 30, 3);
            Condition("SW", "", "", "", "mm", 10, 1);

            // Neither BW row fits this pipe and SW does not match its prep. End 2 has no prep
            // mapped, so both ends keep null values.
            PS_JSON_Part part = Assert.Single(ModelBuilder.Create(Pipe()));
            Assert.Null(part.PartEnd1.BevelAngle);
            Assert.Null(part.PartEnd2.RootGap);
        }
    }
}
