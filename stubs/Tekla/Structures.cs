// Stand-in for the Tekla Structures Open API (Tekla.Structures, Tekla.Structures.Geometry3d): a plain
// in-memory model that lets the program's code run without Tekla Structures. Not Tekla's code.
using System;
using System.Collections.Generic;

namespace Tekla.Structures
{
    public class Identifier
    {
        public Identifier() { }

        public Identifier(string guid)
        {
            GUID = new Guid(guid);
        }

        public Guid GUID { get; set; }
    }

    public static class TeklaStructuresSettings
    {
        private static readonly Dictionary<string, bool> options = new Dictionary<string, bool>();

        public static bool GetAdvancedOption(string variableName, ref bool value)
        {
            return options.TryGetValue(variableName, out value);
        }

        /// <summary>
        /// Stands for the option set in Tekla Structures' own settings.
        /// </summary>
        public static void SetAdvancedOption(string variableName, bool value)
        {
            options[variableName] = value;
        }
    }
}

namespace Tekla.Structures.Geometry3d
{
    /// <summary>
    /// A point in millimetres.
    /// </summary>
    public class Point
    {
        public Point() { }

        public Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }
}
