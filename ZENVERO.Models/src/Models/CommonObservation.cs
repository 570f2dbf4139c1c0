/*
 * Shared observation template tied to a trade, with a raw name and a localized name.
 */
using System;
using ZENVERO.Models.Interfaces;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class CommonObservation : ILocalizable
    {
        public Guid Id { get; set; }
        public Guid TradeId { get; set; }
        public string Name { get; set; }
        public string LocalizedName { get; set; }
    }
}
