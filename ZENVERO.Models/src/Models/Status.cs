/*
 * Status with localized name, colour, position and a list of linked statuses.
 */
using System;
using System.Collections.Generic;
using ZENVERO.Models.Interfaces;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class Status : ILocalizable
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string LocalizedName { get; set; }
        public string Color { get; set; }
        public int Position { get; set; }

        /// <summary>
        /// Holds other Status objects, so statuses can refer to one another; not initialized, so it
        /// may be null.
        /// </summary>
        public IList<Status> ToStatuses { get; set; }

    }
}
