/*
 * Zone location that records the drawing entity IDs of its outline, text, hatches, islands, layout
 * and viewport, plus a preview path and an owning folder.
 */
using System;
using System.Collections.Generic;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class Zone : Localisation
    {
        public long PolylineId { get; set; }
        public long TextId { get; set; }
        public List<long> IslandsId { get; set; }
        public long WorkHatchLayerId { get; set; }
        public long OutlineHatchId { get; set; }
        public long WorkHatchId { get; set; }
        public long OutlinePolylineId { get; set; }
        public long LayoutId { get; set; }
        public long ViewportLayoutId { get; set; }
        public long OutlineHatchLayerId { get; set; }
        public string PreviewFilePath { get; set; }

        public Guid? FolderId { get; set; }

        /// <summary>
        /// Shallow copy of Name, Id, ParentId, PreviewFilePath, TextId and FolderId only. The other
        /// entity IDs are 0, IslandsId is null and the lists are new and empty; because Id is
        /// copied, the clone has the same identity as the source.
        /// </summary>
        public Zone Clone()
        {
            return new Zone
            {
                Name = Name,
                Id = Id,
                ParentId = ParentId,
                PreviewFilePath = PreviewFilePath,
                TextId = TextId,
                FolderId = FolderId
            };
        }
    }
}
