/*
 * Trade holding its common observations, timestamps, flags and an optional module.
 */
using System;
using System.Collections.Generic;
using ZENVERO.Models.Interfaces;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class Trade : ILocalizable
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string LocalizedName { get; set; }
        /// <summary>
        /// Starts empty, so callers can add items without a null check.
        /// </summary>
        public List<CommonObservation> CommonObservations { get; set; } = new List<CommonObservation>();
        public DateTime ClientCreatedAt { get; set; }
        public DateTime ClientUpdatedAt { get; set; }
        public Boolean Enabled { get; set; }
        public bool IsPinned { get; set; }
        /// <summary>
        /// Null when the trade is tied to no module.
        /// </summary>
        public Guid? ModuleId { get; set; }
    }
}
