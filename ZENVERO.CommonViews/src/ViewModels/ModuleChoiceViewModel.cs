/*
 * Lets the user choose which of a project's modules are active. Initialize wraps each entry of
 * project.Modules in a ModuleSelect that is ticked when its Id appears in project.ModulesActifs.
 * The view then toggles those flags one by one or through CheckAll and UnCheckAll, and Restituer
 * writes the ticked Ids back into ModulesActifs. Initialize must run before any other member,
 * since Modules stays null until then. Ok and Cancel only set DialogResult, so the caller decides
 * whether to call Restituer.
 */
using System.Collections.Generic;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using Caliburn.Micro;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;
using ZENVERO.Utils.ViewModels;

namespace ZENVERO.CommonViews.ViewModels
{
    /// <summary>
    /// Pairs one module with a check state that raises change notification, so a bound checkbox and
    /// this object stay in step.
    /// </summary>
    public class ModuleSelect : PropertyChangedBase
    {
        #region Private attributes

        private bool _isSelected;

        #endregion

        #region Public methods

        /// <summary>
        /// The module
        /// </summary>
        public Module Module { get; set; }

        /// <summary>
        /// IsSelected
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetSelected(value);
        }

        private void SetSelected(bool value)
        {
            // Notifies only on a real change, so ticking an item that is already ticked raises no
            // event.
            if ((value != _isSelected))
            {
                _isSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }

        #endregion
    }

    public class ModuleChoiceViewModel : ViewModelBase
    {

        #region Private readonly variables

        private readonly IMultiLanguagesService _multiLanguagesService;
        private readonly ISettingsService _settingsService;


        #endregion

        #region Constructor

        /// <summary>
        /// Constructive method
        /// </summary>
        /// <param name="windowManager">The window manager</param>
        /// <param name="multiLanguagesService">The multi languages service</param>
        /// <param name="settingsService">The settings service</param>
        public ModuleChoiceViewModel(IWindowManager windowManager, IMultiLanguagesService multiLanguagesService, ISettingsService settingsService) : base(windowManager)
        {
            _multiLanguagesService = multiLanguagesService;
            _settingsService = settingsService;
        }

        #endregion

        #region Public methods

        public List<ModuleSelect> Modules { get; set; }

        #endregion

        /// <summary>
        /// Initialize the module selection
        /// </summary>
        public void Initialize(Project project)
        {
            // A fresh list is built on every call, so calling Initialize again drops any earlier
            // ticks.
            Modules = new List<ModuleSelect>();
            foreach (var moduleInList in project.Modules)
            {
                var moduleSelect = new ModuleSelect()
                {   
                    Module = moduleInList, 
                    IsSelected = false
                };

                // Compares the module against every active Id; for modules with Ids 1, 2 and 3 and
                // ModulesActifs holding only 3, just the third starts ticked, and a repeated Id
                // only sets true again.
                foreach (var actif in project.ModulesActifs)
                {
                    if (moduleInList.Id == actif)
                    {
                        moduleSelect.IsSelected = true;
                    }
                }
                Modules.Add(moduleSelect);
            }
        }

        public void Restituer(Project project)
        {
            // Clearing first leaves exactly the ticked Ids, in the order of Modules; ticking 2 and
            // 3 turns a list holding 1 into one holding 2 and 3, and any active Id that matched no
            // module is lost.
            project.ModulesActifs.Clear();

            foreach (var moduleSelect in Modules)
            {
                if (moduleSelect.IsSelected)
                {
                    project.ModulesActifs.Add(moduleSelect.Module.Id);
                }
            }
        }

        /// <summary>
        /// Sets every module to the same state; only the ones whose state actually changes raise a
        /// notification.
        /// </summary>
        private void CheckUnCheckAll(bool state)
        {
            foreach (var module in Modules)
            {
                module.IsSelected = state;
            }
        }


        public void CheckAll()
        {
            CheckUnCheckAll(true);
        }

        public void UnCheckAll()
        {
            CheckUnCheckAll(false);
        }
        #region Commands
        /// <summary>
        /// Validate the module choice
        /// </summary>
        public void Ok()
        {
            DialogResult = true;
        }

        /// <summary>
        /// Cancel the module choice
        /// </summary>
        public void Cancel()
        {
            DialogResult = false;
        }

        #endregion

    }
}
