/*
 * Location warning from a refresh, holding the reason and the web-side and local dates.
 */
using System;
using ZENVERO.Models.Models.Enums;

namespace ZENVERO.Models.Models
{
    public class RefreshWarning
    {
        public Guid LocationId { get; set; }
        public String LocationName { get; set; }
        public RefreshWarningReason Reason { get; set; }
        public DateTime? WebDate { get; set; }
        public DateTime? LocalDate { get; set; }
        /// <summary>
        /// The only constructor, so every field must be supplied when the warning is made; either
        /// date may be null.
        /// </summary>
        public RefreshWarning(Guid id, String name, RefreshWarningReason reason, DateTime? webDate, DateTime? localDate)
        {
            this.LocationId = id;
            this.LocationName = name;
            this.Reason = reason;
            this.WebDate = webDate;
            this.LocalDate = localDate;
        }
    }
}
