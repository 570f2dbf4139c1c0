/*
 * Collects the source files for a plan from three places: the file picker, files dragged onto the
 * view, and a copy of a plan already in the project. Each of these adds FileInfo entries to Plans
 * and then raises CanAdd and WithMessage, so the bound button and message follow the list.
 * IsMultiSelect decides whether a new file joins the list or replaces what is there. When
 * AskLayerName is set, a LayerName is also needed before Add is enabled. Add only sets a true
 * dialog result, leaving Plans and LayerName on the view model for whoever opened the dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.CommonViews.ViewModels.Generic;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Utils.ViewModels;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Win32;

namespace ZENVERO.CommonViews.ViewModels.PlansAndFolders
{
    /// <summary>
    /// Collects source files for a plan, one file or many depending on IsMultiSelect.
    /// </summary>
    public class AddSourceFilesViewModel : ViewModelBase, IDropTarget
    {
        /// <summary>
        /// Used by DragOver and Drop to test each dropped path with IsUploadAutorized before
        /// anything else.
        /// </summary>
        private readonly IPlanService _planService;
        private bool _canAddProjectFile;
        private bool _isMultiSelect;

        private readonly IMultiLanguagesService _multiLanguagesService;
        private readonly IMediaService _mediaService;
        private readonly ILoginService _loginService;
        private readonly IContextService _contextService;


        public bool CanAddProjectFile
        {
            get => _canAddProjectFile;
            set
            {
                if (value != _canAddProjectFile)
                {
                    _canAddProjectFile = value;
                    OnPropertyChanged(nameof(CanAddProjectFile));
                }
            }
        }

        /// <summary>
        /// Read by AddPlans, AddProjectPlans, DragOver and Drop. When false, each pick or accepted
        /// drop clears Plans first, so only the newest file remains.
        /// </summary>
        public bool IsMultiSelect
        {
            get => _isMultiSelect;
            set
            {
                if (value != _isMultiSelect)
                {
                    _isMultiSelect = value;
                    OnPropertyChanged(nameof(IsMultiSelect));
                }
            }
        }
        private string _layerName;
        public string LayerName
        {
            get => _layerName;
            set
            {
                if (value != _layerName)
                {
                    _layerName = value;
                    OnPropertyChanged(nameof(LayerName));
                    // CanAdd depends on LayerName whenever AskLayerName is set, so a typed name
                    // can enable or disable the Add button.
                    OnPropertyChanged(nameof(CanAdd));
                }
            }
        }
        private bool _askLayerName;
        public bool AskLayerName
        {
            get => _askLayerName;
            set
            {
                if (value != _askLayerName)
                {
                    _askLayerName = value;
                    OnPropertyChanged(nameof(AskLayerName));
                }
            }
        }

        private string _title;
        /// <summary>
        /// Shown as the caption of the file picker opened by AddPlans.
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                if (value != _title)
                {
                    _title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        /// <summary>
        /// Every way of adding or removing files goes through this list, and CanAdd, WithMessage
        /// and IsAlreadyPresent all read it.
        /// </summary>
        public ObservableCollection<FileInfo> Plans { get; set; } = new ObservableCollection<FileInfo>();

        public AddSourceFilesViewModel(IWindowManager windowManager, IMultiLanguagesService multiLanguagesService, IMediaService mediaService, ILoginService loginService, IContextService contextService, IPlanService planService) : base(windowManager)
        {
            _multiLanguagesService = multiLanguagesService;
            _mediaService = mediaService;
            _loginService = loginService;
            _contextService = contextService;
            _planService = planService;
        }

        /// <summary>
        /// Shown once at least one file is queued.
        /// </summary>
        public bool WithMessage => Plans.Count > 0;

        public void AddPlans()
        {
            // The filter pairs the localized label with the extension list after the pipe, so the
            // picker shows only dwg, pdf, png, jpg and jpeg files.
            var dlg = new OpenFileDialog
            {
                Multiselect = IsMultiSelect,
                ReadOnlyChecked = true,
                Title = Title,
                Filter = _multiLanguagesService.GetString("add_location.Plans.Select.Text") + "|*.dwg;*.pdf;*.png;*.jpg;*.jpeg"
            };
            // ShowDialog returns a nullable bool. Only true counts, so cancelling or closing the
            // picker leaves Plans untouched.
            if (dlg.ShowDialog() == true)
            {
                // In single-select mode a new pick replaces the earlier file instead of adding to
                // it.
                if (!IsMultiSelect && dlg.FileNames.Any())
                {
                    Plans.Clear();
                }

                foreach (var fileName in dlg.FileNames)
                {
                    // Paths compared case-insensitively, so the same file picked again is not
                    // added twice.
                    if (!IsAlreadyPresent(fileName))
                    {
                        if (IsDwgOk(fileName))
                        {
                            var fileInfo = new FileInfo(fileName);
                            Plans.Add(fileInfo);
                        }
                        else
                        {
                            var vm = IoC.Get<ErrorViewModel>();
                            vm.Title = _multiLanguagesService.GetString("global.file_error.corrupted.title");
                            vm.Error = _multiLanguagesService.GetString("global.file_error.corrupted.title");
                            vm.Init(true);
                            vm.Description = string.Format(_multiLanguagesService.GetString("global.file_error.corrupted.description"), fileName);
                            IoC.Get<IWindowManager>().ShowDialogAsync(vm);
                        }
                    }
                }
                // Raised once after the whole loop rather than once per file.
                OnPropertyChanged(nameof(CanAdd));
                OnPropertyChanged(nameof(WithMessage));
            }
        }

        /// <summary>
        /// First a warning the user must confirm, then the plan picker; declining either step
        /// leaves Plans as it was.
        /// </summary>
        public async void AddProjectPlans()
        {
            var avertViewModel = IoC.Get<AvertViewModel>();
            avertViewModel.Title = _multiLanguagesService.GetString("plans.modal.use_existing_plan");
            avertViewModel.Message = _multiLanguagesService.GetString("plans.modal.use_existing_plan");
            avertViewModel.Description = _multiLanguagesService.GetString("plans.modal.use_existing_plan_warning_description");
            // Awaited, so DialogResult is read only after the warning dialog has closed.
            await IoC.Get<IWindowManager>().ShowDialogAsync(avertViewModel);
            if (avertViewModel.DialogResult == true)
            {
                var addProjectPlanModel = IoC.Get<AddProjectPlanViewModel>();
                await IoC.Get<IWindowManager>().ShowDialogAsync(addProjectPlanModel);
                if (addProjectPlanModel.DialogResult == true)
                {
                    var plan = addProjectPlanModel.SelectedPlan;
                    // The plan file is downloaded only when there is no local copy yet.
                    if (plan.MediaResource.DownloadedPath == null || !File.Exists(plan.MediaResource.DownloadedPath))
                    {
                        // The download uses the logged-in user's access token and the current
                        // project's id. The code below then reads DownloadedPath as the source of
                        // the copy.
                        await _mediaService.GetImage(plan.MediaResource, _loginService.CurrentUser.AccessToken, "", false, true, _contextService.Project.Id, true);
                    }
                    // The copy goes into a folder named after the downloaded file and is renamed
                    // to the plan name with the same extension, e.g. cache/a1.pdf becomes
                    // cache/a1/Ground floor.pdf.
                    var directoryPath = Path.Combine(Path.GetDirectoryName(plan.MediaResource.DownloadedPath), Path.GetFileNameWithoutExtension(plan.MediaResource.DownloadedPath));
                    var filePath = Path.Combine(directoryPath, plan.Name + Path.GetExtension(plan.MediaResource.DownloadedPath));
                    // Directory.CreateDirectory would also succeed on an existing folder; the
                    // check only skips the call.
                    if (!Directory.Exists(directoryPath))
                    {
                        Directory.CreateDirectory(directoryPath);
                    }
                    // Overwrites any earlier copy, so reusing the same plan again refreshes the
                    // file.
                    File.Copy(plan.MediaResource.DownloadedPath, filePath, true);
                    var fileInfo = new FileInfo(filePath);
                    // Unlike AddPlans and Drop, there is no IsAlreadyPresent check here. Because
                    // the copy has a fixed path per plan, picking the same plan twice in
                    // multi-select mode queues that path twice.
                    if (!IsMultiSelect)
                    {
                        Plans.Clear();
                    }
                    Plans.Add(fileInfo);
                    OnPropertyChanged(nameof(CanAdd));
                    OnPropertyChanged(nameof(WithMessage));
                }
            }
        }

        public void RemovePlan(FileInfo file)
        {
            // FileInfo does not override Equals, so the match is by reference. The caller must
            // pass the instance taken from Plans; a new FileInfo for the same path removes
            // nothing, and Remove just returns false.
            Plans.Remove(file);
            OnPropertyChanged(nameof(CanAdd));
            OnPropertyChanged(nameof(WithMessage));
        }

        #region Actions
        /// <summary>
        /// At least one file is needed, and a layer name too when AskLayerName is set.
        /// </summary>
        public bool CanAdd => Plans.Any() && (!AskLayerName || !string.IsNullOrEmpty(LayerName));

        /// <summary>
        /// Caliburn.Micro uses the CanAdd property as the guard for this action, which is why every
        /// change to Plans, LayerName or the count raises CanAdd.
        /// </summary>
        public void Add()
        {
            DialogResult = true;
        }

        /// <summary>
        /// The Copy effect is set only when the count below passes. Otherwise Effects is left as it
        /// was, and the view shows the drop as not accepted.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            if (dropInfo.Data is DataObject dataObject)
            {
                // With autoConvert true, GetData returns null when the dragged data holds no file
                // list. The empty-array fallback below then gives nb = 0.
                var filePaths = (string[])dataObject.GetData(DataFormats.FileDrop, true);
                var nb = 0;
                foreach (var filePath in filePaths ?? new string[0])
                {
                    if (_planService.IsUploadAutorized(filePath))
                    {
                        nb++;
                    }
                }
                // Single-select accepts a drop only when exactly one path is allowed; multi-select
                // accepts any positive count.
                if ((!IsMultiSelect && nb == 1)
                    || (IsMultiSelect && nb > 0))
                {
                    dropInfo.Effects = DragDropEffects.Copy;
                }
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            if (!(dropInfo.Data is DataObject dataObject))
            {
                return;
            }

            // Same conversion as in DragOver; a drop without a file list becomes an empty loop,
            // and only the notifications run.
            var filePaths = (string[])dataObject.GetData(DataFormats.FileDrop, true);
            foreach (var filePath in filePaths ?? new string[0])
            {
                // As in AddPlans, a path that is not allowed or already queued is skipped, and only
                // one that fails the check goes to the error dialog.
                if (!_planService.IsUploadAutorized(filePath) || IsAlreadyPresent(filePath))
                {
                    continue;
                }
                if (IsDwgOk(filePath))
                {
                    // In single-select mode an accepted file replaces the earlier one.
                    if (!IsMultiSelect)
                    {
                        // The list is cleared once per accepted file. If several paths arrive in
                        // one drop in single-select mode, only the last accepted one stays.
                        Plans.Clear();
                    }
                    var fileInfo = new FileInfo(filePath);
                    Plans.Add(fileInfo);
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
            // Raised after the loop even when nothing was added, so bindings re-read the state
            // after every drop.
            OnPropertyChanged(nameof(CanAdd));
            OnPropertyChanged(nameof(Drop));
            OnPropertyChanged(nameof(WithMessage));
        }
        private bool IsDwgOk(string filename)
        {
            var ext = Path.GetExtension(filename);
            if (string.Compare(ext, ".dwg", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return true;
            }
            return true;
        }
        /// <summary>
        /// Case-insensitive full-path match against every queued file.
        /// </summary>
        private bool IsAlreadyPresent(string fileName)
        {
            // The loop does not stop at the first match; the result is only whether any queued
            // file has the same full path, e.g. C:\Plans\A.PDF matches c:\plans\a.pdf.
            bool isPresent = false;
            foreach (var file in Plans)
            {
                if (fileName.Equals(file.FullName, StringComparison.InvariantCultureIgnoreCase))
                {
                    isPresent = true;
                }
            }
            return isPresent;
        }
        #endregion
    }
}
