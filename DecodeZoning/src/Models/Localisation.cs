/*
 * Defines the location tree that mapped data lands in. Localisation is the base node, carrying an
 * identity, a name, a selection flag, a parent link, ordering, media, audit stamps and lists of
 * observations and forms. Folder is a node that also holds child Localisations and its zoning
 * data. The child-to-parent link and the parent's Locations list point at each other, so any copy
 * or serialization of the tree has to cope with that cycle. MediaResource describes one stored
 * file by URL, size, hash and local download path.
 */
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;

namespace DecodeZoning.Models
{
    [Serializable]
    public class Folder : Localisation
    {
        public MediaResource ZoningMedia { get; set; }
        public Zoning Zoning { get; set; }
        public MediaResource ZoningJson { get; set; }
        /// <summary>
        /// Locations starts empty rather than null, so children can be added at once. Because it is
        /// an ObservableCollection, subscribers are told of each add or remove.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Localisation> Locations { get; set; } = new System.Collections.ObjectModel.ObservableCollection<Localisation>();
    }

    [Serializable]
    public class Localisation
    {

        /// <summary>
        /// A fresh Guid is made for every new instance. Any Id assigned later, by mapping or
        /// deserialization, replaces it.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
            }
        }

        private bool _selected = false;

        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
            }
        }

        private string _name;
        /// <summary>
        /// Parent is a public field, not a property, and is stored apart from ParentId. Nothing in
        /// this class keeps the two in agreement.
        /// </summary>
        public Folder Parent;

        public Guid ParentId { get; set; }


        public decimal? Order { get; set; }


        public MediaResource MediaResource { get; set; }

        public MediaResource ThumbNail { get; set; }

        public string MetaData { get; set; }

        public List<Observation> Observations { get; set; } = new List<Observation>();

        public List<FormInstance> FormInstances { get; set; } = new List<FormInstance>();

        public int? StartPosition { get; set; }

        public int? EndPosition { get; set; }

        public bool Enabled { get; set; }

        public DateTime? CreatedAt { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public DateTime? DeletedAt { get; set; }

        public String CreatedById { get; set; }

        public String UpdatedById { get; set; }

        public String DeletedById { get; set; }


        /// <summary>
        /// NumberOfObservations and NumberOfForms are stored numbers with no tie to the lists. The
        /// NumberOfVisible properties below count the items actually loaded, so the two pairs can
        /// differ.
        /// </summary>
        public int NumberOfObservations { get; set; }

        public int NumberOfForms { get; set; }

        public int NumberOfVisibleObservations
        {
            get
            {
                return Observations.Count;
            }
        }

        public int NumberOfVisibleForms
        {
            get
            {
                return this.FormInstances.Count;
            }
        }

    }

    /// <summary>
    /// Observation and FormInstance have no members, so mapping them copies no data. Only how many
    /// there are shows up, through the visible counts.
    /// </summary>
    [Serializable]
    public class Observation
    {
    }

    [Serializable]
    public class FormInstance
    {

    }

    [Serializable]
    public class MediaResource
    {
        /// <summary>
        /// Unlike Localisation.Id, this Id is a Guid held as a string.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string MimeType { get; set; }
        public string Url { get; set; }
        public long BytesSize { get; set; }
        public string Md5 { get; set; }
        public string FileName { get; set; }
        public string Label { get; set; }
        public decimal? Height { get; set; }
        public decimal? Width { get; set; }

        public string DownloadedPath { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime UpdatedAt { get; set; }

        public DateTime? DeletedAt { get; set; }
    }

}
