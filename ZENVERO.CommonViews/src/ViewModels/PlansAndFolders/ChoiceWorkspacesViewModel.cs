/*
 * Lets the user walk a tree of workspaces, filtering the current level by name, and confirm or
 * cancel. InitializeDatas hangs the given list under a new nameless root and builds the first
 * filtered view. Each Down or Up moves CurrentWorkSpace, clears the selection and rebuilds the
 * view over the new level's children. Filter is null until InitializeDatas runs, so SearchValue
 * must not change before then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using Caliburn.Micro;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;
using ZENVERO.Utils.ViewModels;

namespace ZENVERO.CommonViews.ViewModels.PlansAndFolders
{
    public class ChoiceWorkspacesViewModel : ViewModelBase
    {
        private readonly IMultiLanguagesService _multiLanguagesService;

        public Workspace CurrentWorkSpace { get; set; }

        public Workspace SelectedWorkSpace { get; set; }

        /// <summary>
        /// Starts empty, and IndexOf of an empty string returns 0, so every child passes the filter
        /// until text is typed.
        /// </summary>
        private string _searchValue = "";
        private ICollectionView _filter;
        public bool SearchActiv { get; set; } = true;

        public ChoiceWorkspacesViewModel(IWindowManager windowManager, IMultiLanguagesService multiLanguagesService) : base(windowManager)
        {
            _multiLanguagesService = multiLanguagesService;
        }

        public void Initialize()
        {
        }

        public string SearchValue
        {
            get => _searchValue;
            set
            {
                if (_searchValue != value)
                {
                    _searchValue     = value;
                    // Refresh re-runs the predicate against the new text over the current level
                    // only.
                    Filter.Refresh();
                    OnPropertyChanged(nameof(SearchActiv));
                    OnPropertyChanged(nameof(FilterHasNoValue));
                }
            }
        }

        /// <summary>
        /// True when no child matches, e.g. searching "zz" among children "A" and "B".
        /// </summary>
        public bool FilterHasNoValue => Filter.IsEmpty;

        public ICollectionView Filter => _filter;

        void InitFilters()
        {
            // A new view is built over the current workspace's Children on every navigation, so
            // the filter always applies to the level being shown.
            _filter         = new CollectionViewSource {Source = this.CurrentWorkSpace.Children}.View;
            // Case-insensitive substring match, e.g. "plan" matches "Floor Plan".
            _filter.Filter  = item => ((Workspace)item).Name.IndexOf(SearchValue, StringComparison.OrdinalIgnoreCase) >=0 ;
            NotifyOfPropertyChange(() => this.Filter);
        }

        public void InitializeDatas(List<Workspace> datas)
        {
            // The new root has no Parent, which is what stops Up at the top level; each given
            // workspace has its Parent overwritten to point at it.
            CurrentWorkSpace = new Workspace
            {
                Children = new List<Workspace>()
            };
            foreach (var data in datas)
            {
                data.Parent = CurrentWorkSpace;
                CurrentWorkSpace.Children.Add(data);
            }
            SelectedWorkSpace = null;
            InitFilters();
        }

        private void InitDisplay()
        {
            // Clearing the selection keeps a pick from the previous level from carrying into the
            // new one.
            SelectedWorkSpace = null;
            NotifyOfPropertyChange(() => CurrentWorkSpace);
            NotifyOfPropertyChange(() => SelectedWorkSpace);
            NotifyOfPropertyChange(() => SelectedWorkSpace);
            InitFilters();
        }

        public void Down()
        {
            // Enters whichever workspace is selected; the overload below selects the given line
            // first, then enters it.
            CurrentWorkSpace = SelectedWorkSpace;
            InitDisplay();
        }

        public void Down(Workspace line)
        {
            SelectedWorkSpace = line;
            Down();
        }

        public void Up()
        {
            // At the root Parent is null, so the level stays the same but the selection and filter
            // are still reset.
            if (CurrentWorkSpace.Parent != null)
            {
                CurrentWorkSpace = CurrentWorkSpace.Parent;
            }
            InitDisplay();
        }

        public void Done()
        {
            DialogResult = true;
        }

        public void Cancel()
        {
            DialogResult = false;
        }
    }
}
