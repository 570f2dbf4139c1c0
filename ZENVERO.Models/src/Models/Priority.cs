/*
 * Priority with localized name, colour, icon and a position for ordering.
 */
using System;
using ZENVERO.Models.Interfaces;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class Priority : ILocalizable
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string LocalizedName { get; set; }
        public string Color { get; set; }
        public string Icon { get; set; }
        public int Position { get; set; }
    }
}
