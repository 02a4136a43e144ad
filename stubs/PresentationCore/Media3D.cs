// Stand-in for WPF's PresentationCore (System.Windows.Media.Media3D), which Mono does not have.
// Only the Point3D and Vector3D members the project calls; text form "x,y,z" as WPF writes it.
// Loaded in tests alone: on Windows the real PresentationCore is used.
using System;
using System.ComponentModel;
using System.Globalization;

namespace System.Windows.Media.Media3D
{
    [TypeConverter(typeof(Point3DConverter))]
    public struct Point3D
    {
        public Point3D(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public static Vector3D operator -(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3D operator +(Point3D p, Vector3D v) => new Point3D(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3D operator -(Point3D p, Vector3D v) => new Point3D(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static explicit operator Vector3D(Point3D p) => new Vector3D(p.X, p.Y, p.Z);

        /// <summary>
        /// Always invariant culture with comma separators; WPF's ToString follows the current
        /// culture, which can change the decimal mark and the separator.
        /// </summary>
        public override string ToString() => Xyz.Format(X, Y, Z);

        public static Point3D Parse(string source)
        {
            double[] v = Xyz.Parse(source);
            return new Point3D(v[0], v[1], v[2]);
        }
    }

    [TypeConverter(typeof(Vector3DConverter))]
    public struct Vector3D
    {
        public Vector3D(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public void Normalize()
        {
            double length = Length;
            X /= length; Y /= length; Z /= length;
        }

        public static double AngleBetween(Vector3D a, Vector3D b)
        {
            double cos = (a.X * b.X + a.Y * b.Y + a.Z * b.Z) / (a.Length * b.Length);
            return Math.Acos(Math.Max(-1, Math.Min(1, cos))) * 180 / Math.PI;
        }

        public static Vector3D operator *(Vector3D v, double s) => new Vector3D(v.X * s, v.Y * s, v.Z * s);
        public static explicit operator Point3D(Vector3D v) => new Point3D(v.X, v.Y, v.Z);

        public override string ToString() => Xyz.Format(X, Y, Z);

        public static Vector3D Parse(string source)
        {
            double[] v = Xyz.Parse(source);
            return new Vector3D(v[0], v[1], v[2]);
        }
    }

    internal static class Xyz
    {
        internal static string Format(double x, double y, double z) =>
            string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", x, y, z);

        internal static double[] Parse(string source)
        {
            // Only commas split the values here, so text such as 1 2 3 throws FormatException;
            // WPF's Parse also accepts whitespace between the values.
            string[] parts = source.Split(',');
            if (parts.Length != 3)
                throw new FormatException("Expected x,y,z: " + source);
            return new[] { double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture), double.Parse(parts[2], CultureInfo.InvariantCulture) };
        }
    }

    public sealed class Point3DConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string);
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => Point3D.Parse((string)value);
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) => value.ToString();
    }

    public sealed class Vector3DConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string);
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => Vector3D.Parse((string)value);
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) => value.ToString();
    }
}
