using SydaNo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;

namespace ZenbeRia.Helpers
{
    public static class PSUtils
    {
        /// <summary>
        /// Splits the text on the given characters and keeps each of them as an item of its own:
        /// "[A]-[B]" gives "[", "A", "]", "-", "[", "B", "]".
        /// </summary>
        public static IEnumerable<string> SplitAndKeep(string s, params char[] delims)
        {
            int start = 0;
            int index;
            while ((index = s.IndexOfAny(delims, start)) != -1)
            {
                if (index > start)
                    yield return s.Substring(start, index - start);
                yield return s[index].ToString();
                start = index + 1;
            }
            if (start < s.Length)
                yield return s.Substring(start);
        }

        public static double DistanceTo(Point3D point1, Point3D point2)
        {
            return (point2 - point1).Length;
        }

        public static Point3D GetMidPoint(Point3D point1, Point3D point2)
        {
            return new Point3D((point1.X + point2.X) / 2, (point1.Y + point2.Y) / 2, (point1.Z + point2.Z) / 2);
        }

        /// <summary>
        /// The model's units: inches where Tekla's advanced option XS_IMPERIAL is set, else millimetres.
        /// </summary>
        public static enum_Units GetProjectStandard()
        {
            bool imperial = false;
            Tekla.Structures.TeklaStructuresSettings.GetAdvancedOption("XS_IMPERIAL", ref imperial);
            return imperial ? enum_Units.Inches : enum_Units.Millimeters;
        }

        public static string NormalizeLength(string value, int maxLength)
        {
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// Leaves out what a file name may not hold.
        /// </summary>
        public static string ValidChars(string value)
        {
            return new string(value.Where(c => !Path.GetInvalidFileNameChars().Contains(c)).ToArray());
        }
    }
}
