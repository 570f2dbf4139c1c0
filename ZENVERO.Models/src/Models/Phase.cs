/*
 * Project phase with an order and a localized name.
 */
using System;
using ZENVERO.Models.Interfaces;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class Phase : CommonEntity, ILocalizable
    {
        public Guid Id { get; set; }
        /// <summary>
        /// The internal setter means only code in this assembly can change the order.
        /// </summary>
        public decimal Order { get; internal set; }
        public string LocalizedName { get; set; }
    }
}
