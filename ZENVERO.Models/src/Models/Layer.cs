/*
 * Drawing layer that owns a list of blueprints and a zone-to-plan ID map, and builds a cleaned-up
 * name for export.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class Layer
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string Name { get; set; }
        public bool IsSelected { get; set; }
        public bool SavIsSelected { get; set; }

        public bool ToBePublished { get; set; }

        /// <summary>
        /// A public field, not a property; Zoning walks it to export and re-import each blueprint.
        /// </summary>
        public List<Blueprint> blueprints = new List<Blueprint>();

        public Dictionary<Guid, Guid> ZoneIdPlanId { get; set; } = new Dictionary<Guid, Guid>(); 

        /// <summary>
        /// Replaces ( ) [ ] . / \ with underscores, trims, then keeps the first character upper
        /// case and lowers the rest; for example "Plan (A).v2" becomes "Plan _a__v2".
        /// </summary>
        public string GetExportedName()
        {
            // Null or empty names are returned unchanged.
            if (string.IsNullOrEmpty(this.Name))
                return this.Name;
            var name = this.Name.Replace('(', '_').Replace(')', '_').Replace('[', '_').Replace(']', '_').Replace('.', '_').Replace('/', '_').Replace('\\', '_').ToUpper().Trim();
            if (name.Length > 1)
                name = name.First().ToString() + name.Substring(1).ToLower();
            return name;
        }
    }
}
