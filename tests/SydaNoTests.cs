/*
 * Checks PS_JSON_Part on its own, with no model: the JSON write and load round trip, errors from
 * bad files, unit conversion, how Length is found, localized names, and CopyObj. Most tests start
 * from Pipe, a straight part whose ends form a 30-40-50 triangle, so its length is 50.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Media3D;
using SydaNo;
using Xunit;

namespace ZenbeRia.Tests
{
    public class SydaNoTests
    {
        /// <summary>
        /// The end points are 50 apart (30 and 40 on the legs), and the YStart values 0 and 50
        /// match that length.
        /// </summary>
        private static PS_JSON_Part Pipe(enum_Units units)
        {
            return new PS_JSON_Part
            {
                Name = "Pipe 1",
                CADImportID = "A1",
                Units = units,
                OuterDiameter = 2.375m,
                WallThickness = 0.154m,
                PartEnd1 = new PS_JSON_PartEnd { EndPoint = new Point3D(0, 0, 0), CutType = enum_CutType.Straight, YStart = 0 },
                PartEnd2 = new PS_JSON_PartEnd { EndPoint = new Point3D(30, 40, 0), CutType = enum_CutType.Straight, YStart = 50 }
            };
        }

        [Fact]
        public void WrittenPartsLoadBack()
        {
            string file = Path.Combine(TestEnvironment.NewFolder("sydano"), "parts.json");
            var part = Pipe(enum_Units.Inches);
            // A hole cut is added so the round trip also covers the Cuts list.
            part.Cuts.Add(new PS_JSON_Cut { CutName = "Hole 1", CutType = enum_CutType.Hole, YStart = 12.5m });

            Assert.True(PS_JSON_Part.WritePS_JSON(file, new List<PS_JSON_Part> { part }, out string writeErrors), writeErrors);
            string json = File.ReadAllText(file);
            // End points are written as comma-separated text.
            Assert.Contains("\"EndPoint\": \"30,40,0\"", json);
            // The Inches value is written as "inch", and reading it back gives a value equal to
            // Inches.
            Assert.Contains("\"Units\": \"inch\"", json);

            // The file name and its text are passed separately, and the name appears in validation
            // messages, as the next test shows.
            List<PS_JSON_Part> loaded = PS_JSON_Part.LoadPS_JSON(file, json, out string errors);
            Assert.Equal(string.Empty, errors);
            var back = Assert.Single(loaded);
            Assert.Equal("A1", back.CADImportID);
            Assert.Equal(enum_Units.Inches, back.Units);
            Assert.Equal(new Point3D(30, 40, 0).ToString(), back.PartEnd2.EndPoint.ToString());
            Assert.Equal(enum_CutType.Hole, back.Cuts[0].CutType);
            Assert.Equal(12.5m, back.Cuts[0].YStart);
        }

        [Fact]
        public void BrokenFilesGiveTheirErrors()
        {
            // Text that is not JSON at all gives an empty list and a format message.
            List<PS_JSON_Part> loaded = PS_JSON_Part.LoadPS_JSON("broken.json", "{bad", out string errors);
            Assert.Empty(loaded);
            Assert.Contains("File format is incorrect!", errors);

            // Cut-off JSON instead gives null and a validation message that names the file.
            loaded = PS_JSON_Part.LoadPS_JSON("cut.json", "[{\"Name\": ", out errors);
            Assert.Null(loaded);
            Assert.Contains("Validation for cut.json failed due to the following errors:", errors);
        }

        [Fact]
        public void ConvertToUnitsConvertsBothWaysAndRefusesUnknown()
        {
            var part = Pipe(enum_Units.Inches);
            part.PartEnd1.RootGap = 0.125m;
            // The end itself is put in Cuts, so the conversion of the cut list also reaches an end
            // object.
            part.Cuts.Add(part.PartEnd1);
            Assert.Equal(50m, part.Length);

            // Every length is multiplied by 25.4: 2.375 becomes 60.325, the 0.125 root gap becomes
            // 3.175, the length 50 becomes 1270, and the end's Y of 40 becomes 1016.
            part.ConvertToUnits(enum_Units.mm);
            Assert.Equal(enum_Units.mm, part.Units);
            Assert.Equal(60.325m, part.OuterDiameter);
            Assert.Equal(3.175m, part.Cuts[0].RootGap);
            Assert.Equal(1270m, part.Length);
            // The end point holds doubles, so it is compared to 6 decimal places.
            Assert.Equal(1016, part.PartEnd2.EndPoint.Y, 6);

            // Converting back divides by 25.4, and the values are compared after rounding to 6
            // places.
            part.ConvertToUnits(enum_Units.inch);
            Assert.Equal(2.375m, Math.Round(part.OuterDiameter, 6));
            Assert.Equal(0.125m, Math.Round(part.Cuts[0].RootGap.Value, 6));

            // The unknown unit has no factor and throws.
            Assert.Throws<NotImplementedException>(() => part.ConvertToUnits(enum_Units.unknown));
        }

        [Fact]
        public void LengthComesFromEndPointsOrEndCuts()
        {
            Assert.Equal(50m, Pipe(enum_Units.Inches).Length);

            var part = Pipe(enum_Units.Inches);
            // With both ends at the same point the end-point length is zero, so Length is taken
            // from the cuts instead.
            part.PartEnd2.EndPoint = part.PartEnd1.EndPoint;
            part.Cuts.Add(new PS_JSON_Cut { CutType = enum_CutType.Straight, YStart = 2m });
            part.Cuts.Add(new PS_JSON_Cut { CutType = enum_CutType.Hole, YStart = 40m });
            part.Cuts.Add(new PS_JSON_Cut { CutType = enum_CutType.Miter, YStart = 14.5m });
            // 14.5 - 2 = 12.5: the distance between the straight and miter cuts. The hole at 40
            // does not count.
            Assert.Equal(12.5m, part.Length);
        }

        [Fact]
        public void DistanceBetweenExtremeYStarts()
        {
            var cuts = new List<PS_JSON_Cut> { new PS_JSON_Cut { YStart = 7 }, new PS_JSON_Cut { YStart = -3 }, new PS_JSON_Cut { YStart = 4 } };
            // The spread runs from the lowest YStart (-3) to the highest (7): 7 - (-3) = 10. Both
            // extremes are returned as out values.
            Assert.Equal(10m, PS_JSON_Part.GetDistBetweenExtremeYstarts(cuts, out decimal least, out decimal most));
            Assert.Equal(-3m, least);
            Assert.Equal(7m, most);
            // A single cut gives zero spread.
            Assert.Equal(0m, PS_JSON_Part.GetDistBetweenExtremeYstarts(new List<PS_JSON_Cut> { new PS_JSON_Cut { YStart = 7 } }));
        }

        [Fact]
        public void LocalizedNamesComeFromTheResources()
        {
            Assert.Equal("Y Branch", PS_JSON_Cut.GetLocalizedCutType(enum_CutType.Y_Branch));
            // The Slit value is shown as "Slot", and the unknown value has no name.
            Assert.Equal("Slot", PS_JSON_Cut.GetLocalizedCutType(enum_CutType.Slit));
            Assert.Null(PS_JSON_Cut.GetLocalizedCutType(enum_CutType.unknown));
            Assert.Equal("End", PS_JSON_PartEnd.TypeDisplayName);
            Assert.Equal("BevelAngle", PS_JSON_Cut.GetLocalizedPropertyName("BevelAngle"));
            Assert.Equal("Diameter", PS_JSON_Joint.GetLocalizedPropertyName("Diameter"));
        }

        [Fact]
        public void CopyObjCopiesOrSkipsBlanks()
        {
            var from = new PS_JSON_Joint { Name = "", MaterialType = "CS", Diameter = null, Job = "J1" };
            var to = new PS_JSON_Joint { Name = "Keep", MaterialType = "SS", Diameter = 4m, Job = "J0" };

            // With SkipBlanksAndNulls, the empty Name and null Diameter leave the target's values
            // in place. Filled values such as MaterialType and Job are copied.
            from.CopyObj(to, SkipBlanksAndNulls: true);
            Assert.Equal("Keep", to.Name);
            Assert.Equal(4m, to.Diameter);
            Assert.Equal("CS", to.MaterialType);
            Assert.Equal("J1", to.Job);

            // Without the flag, blanks and nulls are copied over too.
            from.CopyObj(to);
            Assert.Equal("", to.Name);
            Assert.Null(to.Diameter);

            var cut = new PS_JSON_Cut();
            // The same copy works on cuts.
            new PS_JSON_Cut { CutName = "Hole 1", YStart = 2m }.CopyObj(cut);
            Assert.Equal("Hole 1", cut.CutName);
            Assert.Equal(2m, cut.YStart);
        }
    }
}
