namespace ZENVERO.Acad.Utils.Extensions.GeometryExtensions
{
    /// <summary>
    /// Coordinate systems.
    /// </summary>
    public enum CoordSystem
    {
        /// <summary>
        /// World coordinate system.
        /// </summary>
        Wcs = 0,
        /// <summary>
        /// User coordinate system.
        /// </summary>
        Ucs = 1,
        /// <summary>
        /// Display coordinate system.
        /// </summary>
        Dcs = 2,
        /// <summary>
        /// Paper space display coordinate system.
        /// </summary>
        Psdcs = 3
    }
}
