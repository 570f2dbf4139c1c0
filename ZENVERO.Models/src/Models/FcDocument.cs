/*
 * Document record whose timestamps and author IDs are kept as plain strings, not parsed dates.
 */
using System;
using ZENVERO.Models.Models.Enums;

namespace ZENVERO.Models.Models
{
    public class FcDocument
    {
        /// <summary>
        /// Nullable, so a document not yet saved can have no identifier.
        /// </summary>
        public Guid? Id { get; set; }

        public FcDocumentType Type { get; set; }

        public int? InternalVersion { get; set; }

        public MediaResource Source { get; set; }

        public Boolean Enabled { get; set; }
        public String Name { get; set; }

        /// <summary>
        /// Null when the document has no parent.
        /// </summary>
        public Guid? ParentId { get; set; }
        /// <summary>
        /// Unlike other models, these audit fields are plain strings, so no date parsing happens on
        /// deserialization.
        /// </summary>
        public string CreatedAt { get; set; }
        public string UpdatedAt { get; set; }
        public string DeletedAt { get; set; }
        public string CreatedById { get; set; }
        public string UpdatedById { get; set; }
        public string DeletedById { get; set; }
        public string ClientCreatedAt { get; set; }
        public string ClientUpdatedAt { get; set; }
    }
}
