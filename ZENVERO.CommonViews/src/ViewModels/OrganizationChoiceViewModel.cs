/*
 * Holds the organizations offered for choice and the chosen one. Setting CurrentOrganization goes
 * through Validate, which stores the value and, only when it is not null, raises the static
 * InstanceChangedEvent. Because that event is static and raised with a null sender, every
 * subscriber hears a selection made in any instance. Initialize with a collection clears the
 * choice and shows a copy of the given organizations.
 */
using Caliburn.Micro;
using BELNOVIK.Switch.Utils;
using ZENVERO.Models.Models;
using ZENVERO.Utils.ViewModels;
using System.Collections.ObjectModel;
using System;

namespace ZENVERO.CommonViews.ViewModels
{
    public class OrganizationChoiceViewModel : ViewModelBase
    {
        #region Private attributes

        private Organization _currentOrganization;

        #endregion

        #region Public properties

        public ObservableCollection<Organization> AllOrganisations { get; set; }
        /// <summary>
        /// The setter raises no property change itself; only Initialize notifies the view for this
        /// property.
        /// </summary>
        public Organization CurrentOrganization { get => _currentOrganization; set => Validate(value); }

        #endregion

        #region Event

        public static event EventHandler InstanceChangedEvent; // Evènement pour mettre à jour la combobox

        private static void RaiseEventSelect() // Mettre à jour la combobox sans passer en public l'évènement
        {
            InstanceChangedEvent?.Invoke(null, EventArgs.Empty);
        }

        #endregion Event

        #region Constructor

        public OrganizationChoiceViewModel(IWindowManager windowManager) : base(windowManager)
        {
        }

        #endregion

        #region Public methods

        public void Initialize() { }

        /// <summary>
        /// Initialize the current organisation
        /// </summary>
        /// <param name="organisations"></param>
        public void Initialize(ObservableCollection<Organization> organisations)
        {
            // Passing null through the setter clears the choice without raising
            // InstanceChangedEvent, so the view is notified explicitly on the next line.
            CurrentOrganization = null;
            OnPropertyChanged(nameof(CurrentOrganization));
            AllOrganisations = new ObservableCollection<Organization>();
            // The items go into a new collection, so the caller's own collection is not the one
            // the view binds to.
            AllOrganisations.AddRange(organisations);
            OnPropertyChanged(nameof(AllOrganisations));
        }

        /// <summary>
        /// Validate the current organisation
        /// </summary>
        /// <param name="selected">Current organisation</param>
        public void Validate(Organization selected)
        {
            this._currentOrganization = selected;
            // A null selection is stored silently, so clearing the choice never triggers
            // listeners.
            if (selected != null) // Change handler
            {
                RaiseEventSelect();
            }
        }

        #endregion
    }
}
