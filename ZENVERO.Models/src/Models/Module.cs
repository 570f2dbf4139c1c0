/*
 * Module definition with display data and a settings object.
 */
using System;
using ZENVERO.Models.Interfaces;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class Module : ILocalizable
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Color { get; set; }
        public string LocalizedName { get; set; }
        public decimal Order { get; set; }
        public string Type { get; set; }
        public bool Enabled { get; set; }
        /// <summary>
        /// Not initialized, so it is null until assigned or deserialized.
        /// </summary>
        public ModuleSettings Settings { get; set; }
    }
    /// <summary>
    /// Feature switches for a module; every flag defaults to false.
    /// </summary>
    [Serializable]
    public class ModuleSettings
    {
        public bool IsObservationLibraryEnabled { get; set; }
        public bool IsDescriptionEnabled { get; set; }
        public bool IsPhotoEnabled { get; set; }
        public bool IsCompanyEnabled { get; set; }
    }
}
