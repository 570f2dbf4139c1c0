/*
 * Workspace tree node with parent and child links, and change notification on Selected so bound
 * views update.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace ZENVERO.Models.Models
{
    public class Workspace : INotifyPropertyChanged
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public DateTime CreatedAt { get; set; }
        public MediaResource MediaResource { get; set; }
        public string CreatedById { get; set; }
        public bool HasChildren { get; set; }
        /// <summary>
        /// Children and Parent are set separately; HasChildren is a stored flag, not computed from
        /// Children.
        /// </summary>
        public List<Workspace> Children { get; set; }
        public Workspace Parent { get; set; }
        private bool _selected;

        public bool Selected
        {
            get => _selected;
            set
            {
                // Fires only on a real change, so setting the same value again is silent.
                if (_selected != value)
                {
                    _selected = value;
                    OnPropertyChanged(nameof(Selected));
                }
            }
        }

        /// <summary>
        /// Plain property with no notification.
        /// </summary>
        public bool PreviousSelected { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
	        // A local copy keeps the handler from going null between the check and the call.
	        var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
