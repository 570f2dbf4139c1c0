/*
 * Organization with a logo, a public identifier and its workspaces.
 */
using System.Collections.Generic;

namespace ZENVERO.Models.Models
{
    public class Organization
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public MediaResource Logo { get; set; }
        public string PublicId { get; set; }

        /// <summary>
        /// Not initialized, so it stays null until assigned.
        /// </summary>
        public List<Workspace> Workspaces { get; set; }

    }


}
