// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>The stand-in's text metrics: each character is 0.6 × height wide, lines are 5/3 × height apart.</summary>
    internal static class TextBox
    {
        internal const double CharWidth = 0.6, LineSpacing = 5.0 / 3.0;

        internal static double LineWidth(string line, double height, double widthFactor = 1) => (line?.Length ?? 0) * CharWidth * height * widthFactor;

        /// <summary>Corners (top-left, top-right, bottom-left, bottom-right) of a box whose top-left corner is at origin.</summary>
        internal static Point3d[] Corners(Point3d topLeft, double width, double height, double rotation, Vector3d normal)
        {
            var cs = new Plane(Point3d.Origin, normal).GetCoordinateSystem();
            var x = cs.Xaxis * Math.Cos(rotation) + cs.Yaxis * Math.Sin(rotation);
            var y = normal.GetNormal().CrossProduct(x);
            return new[] { topLeft, topLeft + x * width, topLeft - y * height, topLeft + x * width - y * height };
        }
    }
}
