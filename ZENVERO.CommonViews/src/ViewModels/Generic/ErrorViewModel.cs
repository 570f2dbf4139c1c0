/*
 * Builds an error report for display and export. Init clears the fields, stamps the current time
 * in the UI locale and, when asked, fills project, organization and user from the context and
 * login services, skipping whatever cannot be read. ToString joins those values with Soft,
 * Version, Title, Error and Description into one text. CopyToClipBoard puts that text on the
 * clipboard, and CopyToZip writes it to error.log and zips it, optionally with files from the
 * current folder's cache. Each export ends with a confirmation dialog, and all services are taken
 * from Caliburn's IoC container in the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models.Enums;
using ZENVERO.Utils.Helper;
using ZENVERO.Utils.ViewModels;
using Application = System.Windows.Application;
using Caliburn.Micro;
using IWindowManager = Caliburn.Micro.IWindowManager;
using MessageBox = System.Windows.MessageBox;

namespace ZENVERO.CommonViews.ViewModels.Generic
{
    public class ErrorViewModel : ViewModelBase
    {
        string _dateTime;
        string _description;
        string _error;
        string _title;
        string _url;
        string _stack;
        string _orga;
        string _orgaName;
        string _project;
        string _projectName;
        string _user;
        bool _exportLocal;
        bool _withFolderFiles;
        readonly ISettingsService _settingsService;
        readonly IMultiLanguagesService _multiLanguagesService;
        readonly IContextService _contextService;
        readonly ILoginService _loginService;
        protected readonly IProjectService _projectService;
        protected readonly IFolderService _folderService;

        public ErrorViewModel(IWindowManager windowManager)
            : base(windowManager)
        {
            _settingsService = IoC.Get<ISettingsService>();
            _multiLanguagesService = IoC.Get<IMultiLanguagesService>();
            _contextService = IoC.Get<IContextService>();
            _loginService = IoC.Get<ILoginService>();
            _projectService = IoC.Get<IProjectService>();
            _folderService = IoC.Get<IFolderService>();
        }

        public bool WithFolderFiles
        {
            get { return _withFolderFiles; }
            set
            {
                _withFolderFiles = value;
                OnPropertyChanged("WithFolderFiles");
            }
        }
        
        /// <summary>
        /// The folder option is offered only when the feature flag is on and both a project and a
        /// current folder are set.
        /// </summary>
        public bool WithFolderFilesPossible => _contextService.IsFeatureEnabled(FeatureFlagsEnum.ErrorCanExportFolder) && _contextService.Project!=null && _contextService.CurrentFolder!=null;

        public string Soft => _settingsService.Software.ToString();

        public string Version => _settingsService.Version.ToString();

        public string User
        {
            get { return _user; }
            set
            {
                _user = value;
                OnPropertyChanged("User");
            }
        }

        public string Orga
        {
            get { return _orga; }
            set
            {
                _orga = value;
                OnPropertyChanged("Orga");
            }
        }

        public string OrgaName
        {
            get { return _orgaName; }
            set
            {
                _orgaName = value;
                OnPropertyChanged("OrgaName");
            }
        }

        public string Project
        {
            get { return _project; }
            set
            {
                _project = value;
                OnPropertyChanged("Project");
            }
        }

        public string ProjectName
        {
            get { return _projectName; }
            set
            {
                _projectName = value;
                OnPropertyChanged("ProjectName");
            }
        }
        
        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;
                OnPropertyChanged("Url");
            }
        }

        public string Stack
        {
            get { return _stack; }
            set
            {
                _stack = value;
                OnPropertyChanged("Stack");
            }
        }

        public string DateTime
        {
            get { return _dateTime; }
            set
            {
                _dateTime = value;
                OnPropertyChanged("DateTime");
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                // Description and Error skip notification when unchanged, while the other setters
                // always notify.
                if (value != _description)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public string Error
        {
            get { return _error; }
            set
            {
                if (value != _error)
                {
                    _error = value;
                    OnPropertyChanged("Error");
                }
            }
        }
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public bool ExportLocal
        {
            get { return _exportLocal; }
            set
            {
                _exportLocal = value;
                OnPropertyChanged("ExportLocal");
            }
        }


        public void Close()
        {
            DialogResult = true;
        }

        public void Init(bool withProjectInfos = true)
        {
            // Title and Error are not cleared here and keep whatever the caller set.
            Url = null;
            Stack = null;
            Description = null;
            Project = null;
            ProjectName = null;
            Orga = null;
            OrgaName = null;
            User = null;
            ExportLocal = false;
            // Format "g" is the culture's short date plus short time, so field order and
            // separators follow CurrentLocale.
            DateTime = System.DateTime.Now.ToString("g", new System.Globalization.CultureInfo(_multiLanguagesService.CurrentLocale));
            WithFolderFiles = false;

            if (withProjectInfos)
            {
                // The assignments run in order and any exception stops the rest: with a null
                // Organization, Project, ProjectName and Orga are filled, but OrgaName stays null
                // and ExportLocal stays false.
                try
                {
                    Project = _contextService.Project.Id;
                    ProjectName = _contextService.Project.Name;
                    Orga = _contextService.Project.OrganizationId;
                    OrgaName = _contextService.Project.Organization.Name;
                    ExportLocal = _projectService.IsForceLocalPlot(_contextService.Project);
                }
                catch
                {
                    // ignored
                }
            }

            try
            {
                // Without a current user the id stays null.
                User = _loginService.CurrentUser.FcUserId;
            }
            catch
            {
                // ignored
            }
        }

        public override string ToString()
        {
            // Lines are separated by a bare carriage return, and empty lines split the header, the
            // context block and the URL and stack block.
            return $"Error : {Title}"
                   + $"\r{Error}"
                   + $"\r{Description}"
                   + $"\r"
                   + $"\rDate : {DateTime}"
                   + $"\rPlugin : {Soft} - {Version}"
                   + $"\rOrga : {Orga} - {OrgaName}"
                   + $"\rProject : {Project} - {ProjectName}"
                   + $"\rLocal : {ExportLocal}"
                   + $"\rUser : {User}"
                   + $"\r"
                   + $"\rUrl : {Url}"
                   + $"\rStack\r{Stack}";
        }

        public void CopyToClipBoard()
        {
            System.Windows.Clipboard.SetText(ToString());
            InformClipboardOk();
        }

        public void CopyToZip()
        {
            var report = ToString();
            var tempPath = FcPath.GetTempPath();
            // The default name carries the current date as yyyy-MM-dd, and the user can change it
            // in the save dialog.
            var reportName = $"{System.DateTime.Now:yyyy-MM-dd}-report.zip";
            var tempLogPath = Path.Combine(tempPath, "error.log");
            var tempReportPath = Path.Combine(tempPath, reportName);

            // error.log is written before the dialog opens, so it remains in the temp folder even
            // if saving is cancelled.
            File.WriteAllText(tempLogPath, report);
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = reportName;
            saveFileDialog.RestoreDirectory = true;
            // A null dialog result counts as a cancel; only a confirmed dialog replaces the temp
            // path with the chosen one.
            if (saveFileDialog.ShowDialog().GetValueOrDefault())
            {
                tempReportPath = saveFileDialog.FileName;
                var filesToZip = GetFilesToZip(tempLogPath, WithFolderFiles, _contextService.Project, _contextService.CurrentFolder); 
                ZipHelper.ZipFolder(tempReportPath, filesToZip);
                InformZipOk(tempReportPath);
            }
        }

        void InformZipOk(string zipPath)
        {
            // Single-button notice whose Description carries the archive path, so the user sees
            // where it was written.
            var avertViewModel = IoC.Get<AvertViewModel>();
            avertViewModel.DisplayCancel = false;
            avertViewModel.Title = "";
            avertViewModel.Message = _multiLanguagesService.GetString("Copy.Zip.Ok");
            avertViewModel.Description = zipPath;
            IoC.Get<IWindowManager>().ShowDialogAsync(avertViewModel);
        }

        void InformClipboardOk()
        {
            var avertViewModel = IoC.Get<AvertViewModel>();
            avertViewModel.DisplayCancel = false;
            avertViewModel.Title = "";
            avertViewModel.Message = _multiLanguagesService.GetString("Copy.Clipboard.Ok");
            avertViewModel.Description = "";
            IoC.Get<IWindowManager>().ShowDialogAsync(avertViewModel);
        }

        private List<string> GetFilesToZip(string logPath, bool withCadFiles, Project project, Folder folder)
        {
            // The log file always comes first, and folder files are added only on request.
            var filesToZip = new List<string> { logPath };
            if (withCadFiles)
            {
                // Any failure, such as a null project or a missing cache folder, is swallowed and
                // the list holds only the log.
                try
                {
                    var projectCachePath = _projectService.GetCachePath(project);
                    var workingFolder = _folderService.GetCachePath(projectCachePath, folder);
                    // Extensions are compared lower-cased, so plan.DWL1 is skipped while plan.dwg
                    // is kept; subfolders are not searched.
                    var exts = new string[] { ".bak", ".dwl", ".dwl1", ".dwl2" };
                    var info = new DirectoryInfo(workingFolder);
                    filesToZip.AddRange(info.GetFiles("*.*", SearchOption.TopDirectoryOnly).Where(file=>!exts.Contains(file.Extension.ToLower())).Select(f => f.FullName).ToList());
                    

                }
                catch (Exception)
                {
                    // ignored
                }
            }

            return filesToZip;
        }
    }
}
