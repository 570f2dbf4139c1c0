/*
 * Form definition with localized texts, an optional template link, allowed statuses and a version
 * number.
 */
using System;
using System.Collections.Generic;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class Form
    {
        public Guid Id { get; set; }
        public string LocalizedName { get; set; }

        public string LocalizedDescription { get; set; }

        public Guid? FormTemplateId { get; set; }

        /// <summary>
        /// Not initialized, so it stays null until assigned or deserialized.
        /// </summary>
        public List<Status> FormStatuses { get; set; }

        public bool Enabled { get; set; }

        public int Version { get; set; }
    }
}
