/*
 * Backs a dialog that either creates a named folder or collects plan files to add, depending on
 * IsFolderView. Files come from a multi-select file dialog or from drag and drop, where the plan
 * service decides which dropped paths are accepted. CanCreate, CanCreateAndContinue, WithMessage
 * and NumberOfPlans are computed on every read, so each setter and each file-adding or removing
 * action raises their change notifications itself. Create only closes the dialog with a positive
 * result. CreateAndContinue creates the folder at once through the folder service, using the
 * caller-supplied Project and Parent, and then calls RefreshCurrentFolder while the dialog stays
 * open.
 */
using System;
using System.IO;
using System.Windows;
using Caliburn.Micro;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.CommonViews.ViewModels.Generic;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;
using ZENVERO.Utils.ViewModels;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Win32;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZENVERO.CommonViews.ViewModels.PlansAndFolders
{
    public class AddLocationViewModel : ViewModelBase, IDropTarget
    {
        private readonly IMultiLanguagesService _multiLanguagesService;
        private readonly IPlanService _planService;
        private readonly IFolderService _folderService;
        /// <summary>
        /// Project and Parent are public fields set by the caller and passed unchanged to
        /// CreateFolder; assigning them raises no change notification.
        /// </summary>
        public Project Project;
        public Folder Parent;
        /// <summary>
        /// Invoked right after CreateAndContinue creates a folder, and its boolean result is
        /// ignored; it is called without a null check, so it must be assigned before that action
        /// runs in folder mode.
        /// </summary>
        public Func<bool> RefreshCurrentFolder;
        private bool _isFolderView;
        private string _folderName;
        private bool _isCurrentModelSelected;

        public bool IsFolderView
        {
            get => _isFolderView;
            set => OnIsFolderViewChanged(value);
        }

        /// <summary>
        /// True only in plan mode when something will be added, e.g. plan mode with no files but
        /// the current model selected gives true, and folder mode always gives false.
        /// </summary>
        public bool WithMessage => !IsFolderView && (PlansSel.Count > 0 || IsCurrentModelSelected);

        public int NumberOfPlans => GetNumberOfPlans();

        /// <summary>
        /// Counts the chosen files plus one for the current model, e.g. two files with the current
        /// model selected gives 3.
        /// </summary>
        private int GetNumberOfPlans()
        {
            var nb = PlansSel.Count;
            if (IsCurrentModelSelected)
            {
                nb++;
            }

            return nb;
        }
        public string FolderName
        {
            get => _folderName;
            set => OnIsFolderNameChanged(value);
        }
        /// <summary>
        /// The setter raises notifications even when the value is unchanged, because CanCreate and
        /// CanCreateAndContinue depend on FolderName.
        /// </summary>
        private void OnIsFolderNameChanged(string folderName)
        {
            _folderName = folderName;
            OnPropertyChanged(nameof(FolderName));
            OnPropertyChanged(nameof(CanCreate));
            OnPropertyChanged(nameof(CanCreateAndContinue));
            OnPropertyChanged(nameof(WithMessage));
        }
        /// <summary>
        /// Switching mode changes which condition CanCreate uses, so every dependent property is
        /// re-raised.
        /// </summary>
        private void OnIsFolderViewChanged(bool isFolderView)
        {
            _isFolderView = isFolderView;
            OnPropertyChanged(nameof(IsFolderView));
            OnPropertyChanged(nameof(CanCreate));
            OnPropertyChanged(nameof(CanCreateAndContinue));
            OnPropertyChanged(nameof(WithMessage));
        }

        public string CurrentModelName { get; set; }
        public bool CanAddCurrentModel { get; set; }

        /// <summary>
        /// PlansSel holds the files chosen here; PlansSelCurrent is only read by RemovePlan, to
        /// tell whether a removed entry stands for the current model, and this class never fills
        /// it.
        /// </summary>
        public ObservableCollection<FileInfo> PlansSel { get; set; } = new ObservableCollection<FileInfo>();
        public ObservableCollection<FileInfo> PlansSelCurrent { get; set; } = new ObservableCollection<FileInfo>();
        public bool IsCurrentModelSelected
        {
            get => _isCurrentModelSelected;
            set => ChangeCurrentModelSelected(value);
        }

        private void ChangeCurrentModelSelected(bool value)
        {
            // The equality guard means assigning the same value again raises nothing, unlike the
            // FolderName and IsFolderView setters.
            if (value != _isCurrentModelSelected)
            {
                _isCurrentModelSelected = value;
                OnPropertyChanged(nameof(IsCurrentModelSelected));
                OnPropertyChanged(nameof(CanCreate));
                OnPropertyChanged(nameof(CanCreateAndContinue));
                OnPropertyChanged(nameof(WithMessage));
                OnPropertyChanged(nameof(NumberOfPlans));
            }
        }

        /// <summary>
        /// Parameterless entry point that selects the current model through the same notifying path
        /// as the property setter.
        /// </summary>
        public void SetChangeCurrentModelSelectedYes()
        {
            ChangeCurrentModelSelected(true);
        }


        public AddLocationViewModel(IWindowManager windowManager, IMultiLanguagesService multiLanguagesService, IPlanService planService, IFolderService folderService) : base(windowManager)
        {
            _multiLanguagesService = multiLanguagesService;
            _planService = planService;
            _folderService = folderService;

        }

        #region Actions
        public bool CanCreate
        {
            get
            {
                // Folder mode needs a non-empty name, and plan mode needs at least one file or the
                // current model, e.g. plan mode with an empty list and the flag off gives false.
                return (IsFolderView && !string.IsNullOrEmpty(FolderName))
                     || (!IsFolderView && (PlansSel.Any()
                        || IsCurrentModelSelected));
            }
        }
        /// <summary>
        /// Only folder mode can continue, because CreateAndContinue only ever creates folders.
        /// </summary>
        public bool CanCreateAndContinue => CanCreate && IsFolderView;
        public void Create()
        {
            // Nothing is created here; the selected files, flag and folder name stay on this
            // object after the dialog closes.
            DialogResult = true;
        }
        public void CreateAndContinue()
        {
            // Uses the same test as the folder half of CanCreate and does nothing otherwise;
            // FolderName is not cleared, so the name stays in the box.
            if (IsFolderView && !string.IsNullOrEmpty(FolderName))
            {
                _folderService.CreateFolder(Project, Parent, FolderName);
                RefreshCurrentFolder();
            }
        }

        public void AddPlans()
        {
            // The filter pairs a localized label with a fixed list of extensions, and multi-select
            // lets several files be added in one pass.
            var dlg = new OpenFileDialog
            {
                Multiselect = true,
                ReadOnlyChecked = true,
                Title = _multiLanguagesService.GetString("add_location.Plans.Select.Title"),
                CheckFileExists = true,
                Filter = _multiLanguagesService.GetString("add_location.Plans.Select.Text") + "|*.dwg;*.pdf;*.png;*.jpg;*.jpeg"
            };
            // ShowDialog returns a nullable bool, so comparing with true treats a cancel and a
            // null result alike.
            if (dlg.ShowDialog() == true)
            {

                // Files are appended without a duplicate check, so picking the same file twice
                // adds two entries.
                foreach (var fileName in dlg.FileNames)
                {
                    if (IsDwgOk(fileName))
                    {
                        var fileInfo = new FileInfo(fileName);
                        PlansSel.Add(fileInfo);
                    }
                    else
                    {
                        // Each rejected file gets its own error dialog; ShowDialogAsync is not
                        // awaited, so the loop goes on to the next file.
                        var vm = IoC.Get<ErrorViewModel>();
                        vm.Title = _multiLanguagesService.GetString("global.file_error.corrupted.title");
                        vm.Error = _multiLanguagesService.GetString("global.file_error.corrupted.title");
                        vm.Init(true);
                        vm.Description = string.Format(_multiLanguagesService.GetString("global.file_error.corrupted.description"), fileName);
                        IoC.Get<IWindowManager>().ShowDialogAsync(vm);
                    }
                }
                // Adding to PlansSel does not refresh the computed properties, so they are raised
                // once after the loop.
                OnPropertyChanged(nameof(CanCreate));
                OnPropertyChanged(nameof(CanCreateAndContinue));
                OnPropertyChanged(nameof(WithMessage));
                OnPropertyChanged(nameof(NumberOfPlans));
                OnPropertyChanged(nameof(AddPlans));
            }
        }

        public void DragOver(IDropInfo dropInfo)
        {
            // Only DataObject payloads are inspected, and GetData may return null, which is
            // treated as an empty list.
            if (dropInfo.Data is DataObject dataObject)
            {
                var filePaths = (string[])dataObject.GetData(DataFormats.FileDrop, true);
                var nb = 0;
                foreach (var filePath in filePaths ?? new string[0])
                {
                    if (_planService.IsUploadAutorized(filePath))
                    {
                        nb++;
                    }
                }

                // Copy is offered when at least one dropped path is authorized; otherwise Effects
                // is left as it was.
                if (nb > 0)
                {
                    dropInfo.Effects = DragDropEffects.Copy;
                }
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            // Drops that are not a DataObject return early, without any notifications.
            if (!(dropInfo.Data is DataObject dataObject))
            {
                return;
            }

            var filePaths = (string[])dataObject.GetData(DataFormats.FileDrop, true);
            foreach (var filePath in filePaths ?? new string[0])
            {
                // Uses the same authorization test as DragOver, so in a mixed drop the
                // unauthorized paths are skipped silently while the others are added.
                if (_planService.IsUploadAutorized(filePath))
                {
                    if (IsDwgOk(filePath))
                    {
                        var fileInfo = new FileInfo(filePath);
                        PlansSel.Add(fileInfo);
                    }
                    else
                    {
                        var vm = IoC.Get<ErrorViewModel>();
                        vm.Title = _multiLanguagesService.GetString("global.file_error.corrupted.title");
                        vm.Error = _multiLanguagesService.GetString("global.file_error.corrupted.title");
                        vm.Init(true);
                        vm.Description = string.Format(_multiLanguagesService.GetString("global.file_error.corrupted.description"), filePath);
                        IoC.Get<IWindowManager>().ShowDialogAsync(vm);
                    }

                }
            }
            // Raised even when the drop added nothing.
            OnPropertyChanged(nameof(CanCreate));
            OnPropertyChanged(nameof(CanCreateAndContinue));
            OnPropertyChanged(nameof(WithMessage));
            OnPropertyChanged(nameof(NumberOfPlans));
            OnPropertyChanged(nameof(Drop));
        }
        private bool IsDwgOk(string filename)
        {
            return true;
        }

        public void RemovePlan(FileInfo lig)
        {
            // An entry found in PlansSelCurrent stands for the current model, so removing it
            // clears the flag rather than touching PlansSel.
            if(IsCurrentModelSelected && PlansSelCurrent.Contains(lig))
            {
                ChangeCurrentModelSelected(false);
            }

            // Contains compares FileInfo by reference, so lig must be the very instance held in
            // the list, as a bound item is.
            if (PlansSel.Contains(lig))
            {
                PlansSel.Remove(lig);
            }

            OnPropertyChanged(nameof(CanCreate));
            OnPropertyChanged(nameof(CanCreateAndContinue));
            OnPropertyChanged(nameof(NumberOfPlans));
        }
        #endregion
    }
}
