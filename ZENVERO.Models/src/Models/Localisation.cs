/*
 * Node of the location tree whose Selected and Name changes are pushed to bound views through
 * INotifyPropertyChanged. It carries observations, form instances, media and audit data; Folder,
 * Plan and Zone derive from it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZENVERO.Models.Models.Enums;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class Localisation : INotifyPropertyChanged
    {
        /// <summary>
        /// A new Guid is made for every instance and replaced when a stored value is assigned.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();

        /// <summary>
        /// A public field, not a property, and separate from ParentId; nothing here keeps the two
        /// in step.
        /// </summary>
        public Folder Parent;

        private bool _selected;
        public bool Selected
        {
            get => _selected;
            set
            {
                // Events fire only on a real change, so setting the same value twice does not
                // notify.
                if (_selected != value)
                {
                    _selected = value;
                    OnPropertyChanged(nameof(Selected));
                }
            }
        }

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                // The comparison is ordinal and case-sensitive, so "a" to "A" counts as a change.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public List<Observation> Observations { get; set; } = new List<Observation>();

        public List<FormInstance> FormInstances { get; set; } = new List<FormInstance>();

        public Guid ParentId { get; set; }

        public decimal? Order { get; set; }

        public MediaResource MediaResource { get; set; }

        public MediaResource ThumbNail { get; set; }

        public string MetaData { get; set; }

        public int? StartPosition { get; set; }

        public int? EndPosition { get; set; }

        public Boolean Enabled { get; set; }

        public DateTime? CreatedAt { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public DateTime? DeletedAt { get; set; }

        public string CreatedById { get; set; }

        public string UpdatedById { get; set; }

        public string DeletedById { get; set; }

        /// <summary>
        /// Stored counts set from outside; they can differ from the visible counts below.
        /// </summary>
        public int NumberOfObservations { get; set; }

        public int NumberOfForms { get; set; }

        /// <summary>
        /// Counted from the observations loaded in memory, so it changes whenever the list changes.
        /// </summary>
        public int NumberOfVisibleObservations
        {
            get { return this.Observations.Count; }
        }

        public int NumberOfVisibleForms
        {
            get { return this.FormInstances.Count; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
	        // Copying the handler to a local first keeps it from going null between the check and
	        // the call if a subscriber leaves in between.
	        var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The base returns false; Folder and Plan override it with their own source checks.
        /// </summary>
        public virtual Boolean IsFromGed
        {
            get { return false; }
        }
    }
}
