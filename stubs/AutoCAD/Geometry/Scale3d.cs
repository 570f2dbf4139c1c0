// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Scale3d
    {
        public Scale3d(double factor) : this(factor, factor, factor) { }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Scale3d operator *(Scale3d s, double f) => new Scale3d(s.X * f, s.Y * f, s.Z * f);
        public static Scale3d operator *(double f, Scale3d s) => s * f;
    }
}
