using System;

namespace ZENVERO.Acad.Utils.Extensions.GeometryExtensions
{
    /// <summary>
    /// Specifies behavior of a function that computes tangents.
    /// </summary>
    [Flags]
    public enum TangentType
    {
        /// <summary>
        /// Inner tangent computation.
        /// </summary>
        Inner = 0x1,
        /// <summary>
        /// Outer tangent computation.
        /// </summary>
        Outer = 0x2
    }
}
