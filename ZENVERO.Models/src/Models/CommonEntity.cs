/*
 * Base class holding a display name and an enabled flag.
 */
using System;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class CommonEntity
    {
        /// <summary>
        /// Virtual so subclasses such as User can compute the name.
        /// </summary>
        public virtual string Name { get; set; }
        public bool Enabled { get; set; }
    }
}
