/*
 * Integer IDs of the drawing entities that make up a sector.
 */
using System;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class Sector
    {
        public long HatchLayerId { get; set; }
        public long PolylineId { get; set; }
        public long HatchId { get; set; }
        public long LayoutId { get; set; }
        public long ViewportId { get; set; }
    }
}
