using Autodesk.AutoCAD.Geometry;
using System;

namespace ZENVERO.Acad.Utils.Extensions.GeometryExtensions
{
    /// <summary>
    /// Provides extension methods for the Point2d type.
    /// </summary>
    public static class Point2DExtensions
    {
        /// <summary>
        /// Point at the given angle and distance from this one; for example (1, 1) at 0 and 2 gives (3, 1).
        /// </summary>
        public static Point2d Polar(this Point2d org, double angle, double distance)
        {
            return new Point2d(org.X + distance * Math.Cos(angle), org.Y + distance * Math.Sin(angle));
        }
    }
}
