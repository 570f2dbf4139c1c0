using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace ZENVERO.Acad.Utils.Extensions.GeometryExtensions
{
    /// <summary>
    /// Provides extension methods for the MText type.
    /// </summary>
    public static class MTextExtensions
    {
        /// <summary>
        /// Angle of the text's direction in the WCS XY plane, counter-clockwise from the X axis.
        /// </summary>
        public static double GetWcsAngle(this MText mText)
        {
            return mText.Direction.AngleOnPlane(new Plane(Point3d.Origin, Vector3d.ZAxis));
        }
    }
}
