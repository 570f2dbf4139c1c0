using Autodesk.AutoCAD.Geometry;

namespace ZENVERO.Acad.Utils.Extensions.GeometryExtensions
{
    /// <summary>
    /// Provides extension methods for the Vector3d class.
    /// </summary>
    public static class Vector3dExtensions
    {
        /// <summary>
        /// Drops the Z component; for example (3, 4, 5) becomes (3, 4, 0).
        /// </summary>
        public static Vector3d Flatten(this Vector3d vec)
        {
            return new Vector3d(vec.X, vec.Y, 0);
        }
    }
}
