/*
 * Folder node in the location tree, carrying zoning data and child locations.
 */
using System;
using System.Collections.ObjectModel;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class Folder : Localisation
    {
        public MediaResource ZoningMedia { get; set; }

        public Zoning Zoning { get; set; }
        public MediaResource ZoningJson { get; set; }

        public string SourcesContained { get; set; }
        /// <summary>
        /// True only when SourcesContained holds the case-sensitive substring "Ged"; for example
        /// "Local,Ged" gives true, while "ged" or null gives false.
        /// </summary>
        public override Boolean IsFromGed
        {
            get { return SourcesContained != null && SourcesContained.Contains("Ged"); }
        }

        /// <summary>
        /// ObservableCollection, so bound views are notified when children are added or removed.
        /// </summary>
        public ObservableCollection<Localisation> Locations { get; set; } = new ObservableCollection<Localisation>();

        public ushort Level { get; set; }
    }
}
