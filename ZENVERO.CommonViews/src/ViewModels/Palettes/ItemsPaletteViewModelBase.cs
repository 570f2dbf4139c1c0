/*
 * Base view model of a palette that shows and edits the observation or form instance selected on
 * the current plan. ObservationChanged and FormInstanceChanged receive a handle code, find the
 * matching item in the browser view model's current plan, load its images and raise the
 * notifications the view binds to. The Change and Set methods validate the value already placed on
 * CurrentObservation and persist it through WriteObservation. A save also merges update metadata
 * and records the phase, company and assignee that are used to roll back a refused choice.
 * Subclasses supply the plan position, the reaction to a saved observation and the theme update.
 */
using Caliburn.Micro;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;
using ZENVERO.Utils.ViewModels;
using GongSolutions.Wpf.DragDrop;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ZENVERO.CommonViews.ViewModels.Generic;

using System.Windows.Controls;
using ZENVERO.BusinessLogic;
using System.ComponentModel;

namespace ZENVERO.CommonViews.ViewModels.Palettes
{
    public abstract class ItemsPaletteViewModelBase : ViewModelBase
    {
        private readonly ILoginService _loginService;
        private readonly IMediaService _mediaService;
        private readonly IContextService _contextService;
        private readonly IPluginContextService _pluginContextService;
        /// <summary>
        /// Each method that calls Begin on this logger also calls End, including on its early
        /// returns after Begin; a new return path needs the same pairing.
        /// </summary>
        private readonly IFC1Logger _fc1Logger;
        private readonly IObservationService _observationService;
        private readonly IMultiLanguagesService _multiLanguagesService;

        protected BrowserPaletteViewModelBase browserviewModel; // reference to the exploreViewModel. To get the current Plan or Section.


        private Status _currentStatus;
        /// <summary>
        /// Last phase, company and assignee known to be stored. They are set when an observation is
        /// selected and after each successful save, and they are restored when the user picks a
        /// disabled entry.
        /// </summary>
        private Phase _savedPhase;
        private Company _savedCompany;
        private User _savedAssignee;
        /// <summary>
        /// Local file paths of the observation's first image and of the assignee's image; they are
        /// empty while nothing is loaded.
        /// </summary>
        private string _currentImagePath;
        private string _currentAssignedImagePath;

        #region Theme colors

        /// <summary>
        /// Theme colours are held as strings for the view to bind; unlike the dialog setters, their
        /// setters notify on every assignment, even when the value is unchanged.
        /// </summary>
        private string _backgroundTabColor;
        private string _backgroundColor;
        private string _titleColor;
        private string _textColor;
        private string _backgroundOverColor;
        private string _rectangleBackColor;
        private string _backgroundModuleColor;
        private string _backgroundModuleBorderColor;
        private string _separatorColor;
        #endregion Theme colors


        #region Properties
        /// <summary>
        /// The status choices for the current observation, rebuilt by SetStatuses: the current
        /// status comes first, followed by those in its ToStatuses list.
        /// </summary>
        public List<Status> Statuses { get; set; } = new List<Status>();
        #endregion Properties

        public ItemsPaletteViewModelBase(IWindowManager windowManager,
                                         ILoginService loginService, IMediaService mediaService, IContextService contextService, IPluginContextService pluginContextService, IFC1Logger fC1Logger,
                                         IObservationService observationService,
                                         IMultiLanguagesService multiLanguagesService)
            : base(windowManager)
        {
           _mediaService = mediaService;
            _loginService = loginService;
            _contextService = contextService;
            _pluginContextService = pluginContextService; 
            _fc1Logger = fC1Logger;
            _observationService = observationService;
            _multiLanguagesService = multiLanguagesService;
        }

        /// <summary>
        /// Read from the context service on each access, so it always reflects the project
        /// currently held there.
        /// </summary>
        public Project CurrentProject
        {
            get
            {
                return _contextService.Project;
            }
        }
            
        public FormInstance CurrentFormInstance { get; set; }
        public Observation CurrentObservation { get; set; }

        public List<User> CurrentMembers
        {
            get
            {
               return GetCurrentMembers();                           
            }
        }
        /// <summary>
        /// Builds a fresh list on every read and inserts a placeholder user, named with the
        /// localized no-assignee text, at index 0 ahead of the project members, so index 0 of the
        /// bound list means no assignee. For example, a project with 4 members gives 5 entries, and
        /// the second member sits at index 2.
        /// </summary>
        private List<User> GetCurrentMembers()
        {
            User noAssignee = new User() { FirstName = _multiLanguagesService.GetString("palet.empty.no_assignee") };
            noAssignee.Enabled = true;

            List<User> lstMembers = CurrentProject.Members.ToList();
            lstMembers.Insert(0, noAssignee);

            return lstMembers;
        }
        
        public List<Company> CurrentCompanies
        {
            get
            {
                return GetCurrentCompanies();                
            }
        }
        private List<Company> GetCurrentCompanies()
        { 
            // Same layout as the member list: the enabled placeholder at index 0 stands for no
            // company, which ChangeCompany treats as removal.
            Company noCompany = new Company();
            noCompany.Name = _multiLanguagesService.GetString("palet.empty.no_company");
            noCompany.Enabled = true;
            
            List<Company> lstCompanies = CurrentProject.Companies.ToList();
            lstCompanies.Insert(0, noCompany);

            return lstCompanies;
        }

        public List<Phase> CurrentPhases
        {
            get
            {
                return GetCurrentPhases();
                
            }
        }
        private List<Phase> GetCurrentPhases()
        { 
            // Index 0 is the no-phase placeholder; with 3 project phases the list has 4 entries,
            // and ChangePhase(0) clears the phase.
            Phase noPhase = new Phase();
            noPhase.Name = _multiLanguagesService.GetString("palet.empty.no_phase");
            noPhase.Enabled = true;
            
            List<Phase> lstPhases = CurrentProject.Phases.ToList();
            lstPhases.Insert(0, noPhase);

            return lstPhases;
        }

        public List<Trade> CurrentTrades
        {
            get
            {
                return GetCurrentTrades();             
            }
        }
        
        private List<Trade> GetCurrentTrades()
        {
            // Only trades belonging to the current observation's module are listed; with no
            // observation selected, the module id compared against is null.
            Guid? currModuleId = CurrentObservation?.ModuleId;
            return CurrentProject.Trades.Where(t => t.ModuleId == currModuleId).ToList();
        }

        /// <summary>
        /// True only when more than one trade is listed; a module with exactly one trade gives
        /// false, so no choice is offered.
        /// </summary>
        public bool HasTrades
        {
            get
            {
                if(CurrentTrades == null)
                {
                    return false;
                }

                return (CurrentTrades.Count > 1);
            }
        }

        public bool HasInputDesignation
        {
            get
            {
                return GetHasInputDesignation();
            }
        }
        /// <summary>
        /// Follows the module setting of the current observation and is false when no observation
        /// is selected.
        /// </summary>
        private bool GetHasInputDesignation()
        {
            if (this.CurrentObservation == null)
            {
                return false;
            }
            return CurrentObservation.Module.Settings.IsDescriptionEnabled;
            
        }
        
        public bool HasInputTrade
        {
            get
            {
                return GetHasInputTrade();

            }
        }
        /// <summary>
        /// True only when the module enables the observation library and more than one trade of
        /// that module exists, the same count rule as HasTrades.
        /// </summary>
        private bool GetHasInputTrade()
        {
            if (this.CurrentObservation == null)
            {
                return false;
            }

            if(CurrentObservation.Module.Settings.IsObservationLibraryEnabled
                && CurrentTrades != null && CurrentTrades.Count > 1)
            {
                return true;
            }

            return false;

        }

        public Status CurrentStatus
        {
            get
            {
                return _currentStatus;
            }
            set
            {
                SetStatus(value);              
            }
        }
        /// <summary>
        /// Acts only on a non-null status whose id differs from the current one. The project's own
        /// status object with that id replaces the one passed in before it is stored on the
        /// observation; then the choices are rebuilt and the observation is saved with a redraw
        /// request.
        /// </summary>
        private void SetStatus(Status value)
        {
            if(value!=null && _currentStatus.Id != value.Id)
            {
                value = CurrentProject.ObservationStatus.Where(s => s.Id == value.Id).FirstOrDefault();
               
                this.CurrentObservation.Status = value;
          
                SetStatuses(this.CurrentObservation);
                WriteObservation(needRedraw: true);
            }
            
        }

        private void SetStatuses(Observation obs)
        {
            // Writes the backing field directly instead of going through SetStatus, so loading an
            // observation does not trigger a save; both notifications are therefore raised by
            // hand.
            _currentStatus = obs.Status;

            Statuses = new List<Status>();
            Statuses.Add(_currentStatus);
            Statuses.AddRange(_currentStatus.ToStatuses);

            NotifyOfPropertyChange("CurrentStatus");
            NotifyOfPropertyChange("Statuses");
        }

        /// <summary>
        /// The phase chosen in the view must already be stored in CurrentObservation.Phase before
        /// this call, because the method only checks and saves what is there; index is the position
        /// in CurrentPhases.
        /// </summary>
        public void ChangePhase(int index)
        {
            //if index -1 => no action
            
            //if index == 0 => remove phase
            if (index == 0)
            {
                CurrentObservation.Phase = null;
                WriteObservation();
                return;
            }

            //if index > 0 => set phase
            if(index > 0)
            {
                // A disabled phase is not saved; the user is told instead and the previous phase
                // is restored.
                if (CurrentObservation.Phase.Enabled)
                {
                    WriteObservation();
                    return;
                }
                // Restores the phase held before the choice and notifies the view, so the selector
                // falls back to it.
                CurrentObservation.Phase = _savedPhase;
                NotifyOfPropertyChange("CurrentObservation");

                //Phase has been suppressed => Forbidden to set it
                //Show message info
                AvertViewModel dialogVM = IoC.Get<AvertViewModel>();
                dialogVM.DisplayCancel = false;
                dialogVM.Title = _multiLanguagesService.GetString("items.set_phase.error.forbidden.title");
                dialogVM.Message = _multiLanguagesService.GetString("items.set_phase.error.forbidden.message");
                dialogVM.Description = _multiLanguagesService.GetString("items.set_phase.error.forbidden.description");
                // The dialog is shown without awaiting it, so the method returns while the warning
                // is still open; with DisplayCancel set to false, only the confirm choice is
                // offered.
                IoC.Get<IWindowManager>().ShowDialogAsync(dialogVM);
                return;
            }
        }

        /// <summary>
        /// Same flow as ChangePhase for the company. Index 0 clears it; a positive index saves the
        /// company already placed in AssignedToCompany if that company is enabled, and otherwise
        /// restores the saved company and shows a warning.
        /// </summary>
        public void ChangeCompany(int index)
        {
            //if index -1 => no action

            //if index == 0 => remove company
            if (index == 0)
            {
                CurrentObservation.AssignedToCompany = null;
                WriteObservation();
                return;
            }

            //if index > 0 => set company
            if (index > 0)
            {

                // A disabled company is not saved; the previous company is restored and a warning
                // is shown.
                if (CurrentObservation.AssignedToCompany.Enabled)
                {
                    WriteObservation();
                    return;
                }
                CurrentObservation.AssignedToCompany = _savedCompany;
                NotifyOfPropertyChange("CurrentObservation");

                //Company has been suppressed => Forbidden to set it
                //Show message info
                AvertViewModel dialogVM = IoC.Get<AvertViewModel>();
                dialogVM.DisplayCancel = false;
                dialogVM.Title = _multiLanguagesService.GetString("items.set_assigned_to_company.error.forbidden.title");
                dialogVM.Message = _multiLanguagesService.GetString("items.set_assigned_to_company.error.forbidden.message");
                dialogVM.Description = _multiLanguagesService.GetString("items.set_assigned_to_company.error.forbidden.description");
                IoC.Get<IWindowManager>().ShowDialogAsync(dialogVM);
                return;

            }
        }

        /// <summary>
        /// Unlike the phase and company versions, a null AssignedTo with a positive index is
        /// handled like a disabled assignee: the saved assignee is restored and the warning is
        /// shown. A negative index matches no branch and does nothing.
        /// </summary>
        public void ChangeAssignee(int index)
        {
            //if index == 0 => remove assignee
            if (index == 0)
            {
                CurrentObservation.AssignedTo= null;
                WriteObservation();
                return;
            }

            //if index > 0 => set assignee
            if ((index > 0) && (CurrentObservation.AssignedTo != null) && (CurrentObservation.AssignedTo.Enabled))
            {
                WriteObservation();
                return;
            }

            //if index > 0 => assignee can't be set
            if (index > 0)
            {
                CurrentObservation.AssignedTo = _savedAssignee;
                NotifyOfPropertyChange("CurrentObservation");

                //Assignee has been suppressed => Forbidden to set it
                //Show message info
                AvertViewModel dialogVM = IoC.Get<AvertViewModel>();
                dialogVM.DisplayCancel = false;
                dialogVM.Title = _multiLanguagesService.GetString("items.set_assigned_to.error.forbidden.title");
                dialogVM.Message = _multiLanguagesService.GetString("items.set_assigned_to.error.forbidden.message");
                dialogVM.Description = _multiLanguagesService.GetString("items.set_assigned_to.error.forbidden.description");
                IoC.Get<IWindowManager>().ShowDialogAsync(dialogVM);
                return;
            }
        }

        /// <summary>
        /// Persists the observation as it stands, so the new due date has to be written into
        /// CurrentObservation before this call.
        /// </summary>
        public void ChangeDueDate()
        {
            WriteObservation();
        }

        /// <summary>
        /// A non-null common observation replaces the observation's library entry and sets Trade to
        /// the project trade with the matching id, or to null if none matches. A non-null
        /// description replaces the current one, and the observation is saved even when both
        /// arguments are null.
        /// </summary>
        public void ChangeTradeAndObservation(CommonObservation commonObs, string newDesign = null)
        {
            //check trade
            if (commonObs != null)
            {
                CurrentObservation.CommonObservation = commonObs;
                Trade newTrade = CurrentProject.Trades.Where(t => t.Id == commonObs.TradeId).FirstOrDefault();
                CurrentObservation.Trade = newTrade;
            }

            if(newDesign != null)
            {
                CurrentObservation.Description = newDesign;
            }         

            WriteObservation();
        }

        public string CurrentDesign
        {
            get
            {
                return GetCurrentDesign();
                
            }
        }
        /// <summary>
        /// Prefers the instance's own name, then the form's localized name, and returns an empty
        /// string when neither is set or no form instance is selected.
        /// </summary>
        private string GetCurrentDesign()
        {
            if(CurrentFormInstance != null)
            {
                if (!String.IsNullOrEmpty(CurrentFormInstance.Name))
                {
                    return CurrentFormInstance.Name;
                }
                else if (CurrentFormInstance.Form != null && !String.IsNullOrEmpty(CurrentFormInstance.Form.LocalizedName))
                {
                    return CurrentFormInstance.Form.LocalizedName;
                }
                
            }
            return "";
        }

        /// <summary>
        /// Only a null name counts as missing: an empty name gives false here, while CurrentDesign
        /// falls back to the form name for it.
        /// </summary>
        public bool FormInstanceHasNoDesignation
        {
            get
            {
                return CurrentFormInstance == null || CurrentFormInstance.Name == null;
            }
        }
        
        /// <summary>
        /// The setter also raises IsImageDownLoaded, because that property is derived from this
        /// path.
        /// </summary>
        public string CurrentImagePath
        {
            get
            {
                return _currentImagePath;
            }
            set
            {
                _currentImagePath = value;
                NotifyOfPropertyChange("CurrentImagePath");
                NotifyOfPropertyChange("IsImageDownLoaded");
            }
        }

        /// <summary>
        /// Reading prefers the form instance's priority over the observation's; writing through
        /// SetPriority changes only the observation and then saves it.
        /// </summary>
        public Priority CurrentPriority
        {
            get
            {
                return GetPriority();
                
            }
            set
            {
                SetPriority(value);
            }
        }

        /// <summary>
        /// Does nothing when no observation is selected or the value is null.
        /// </summary>
        public void SetPriority(Priority value)
        {

            if (CurrentObservation != null && value!= null)
            {
                CurrentObservation.Priority = value;
                WriteObservation();
            }
        }

        private Priority GetPriority()
        {
            if (this.CurrentFormInstance != null)
            {
                return this.CurrentFormInstance.Priority;
            }

            if (this.CurrentObservation != null)
            {
                return this.CurrentObservation.Priority;
            }

            return null;
        }

        public bool IsImageDownLoaded
        {
            get { return !String.IsNullOrEmpty(CurrentImagePath); }  
        }

        public bool HasImage { get; set; } = false;

        /// <summary>
        /// Clears the path first and then uses only the first media resource of the observation. A
        /// downloaded file that still exists is used as it is; otherwise the media service is asked
        /// to fetch it, and DownloadedPath is read again after the call. The path stays empty when
        /// the observation has no media.
        /// </summary>
        private async Task GetImagePath()
        {
            this.CurrentImagePath = "";

            if (this.CurrentObservation == null)
                return;

            if (this.CurrentObservation.MediaResources == null)
                return;

            if (!this.CurrentObservation.MediaResources.Any())
                return;

            ObservationMediaResource media = this.CurrentObservation.MediaResources.FirstOrDefault();
            string mediaPath = media.MediaResource.DownloadedPath;
            if (!String.IsNullOrEmpty(mediaPath) && File.Exists(mediaPath))
            {
                this.CurrentImagePath = mediaPath;
                return;
            }


            // The download uses the current user's access token and the current project's id.
            await _mediaService.GetImage(media.MediaResource, _loginService.CurrentUser.AccessToken, "", true, true, CurrentProject.Id, true, "");
           
            mediaPath = media.MediaResource.DownloadedPath;
            this.CurrentImagePath = mediaPath;
        }

        public string CurrentAssignedImagePath
        {
            get { return _currentAssignedImagePath; }
            set
            {
                _currentAssignedImagePath = value;
                NotifyOfPropertyChange("CurrentAssignedImagePath");
                NotifyOfPropertyChange("HasAssignedImage");
            }
        }

        public bool HasAssignedImage { get; set; } = false;

        /// <summary>
        /// Loads a user's avatar; a local file that is missing or gone is fetched again through the
        /// media service, without an access token or project. HasAssignedImage becomes true
        /// whenever the user has a media resource, and it is set before the path because the path
        /// setter is what notifies the view of it.
        /// </summary>
        private async Task GetAssignedImagePath(User user)
        {
            this.CurrentAssignedImagePath = "";

            if (user == null)
                return;

            MediaResource media = user.MediaResource;
            if (media == null)
                return;

            var mediaPath = media.DownloadedPath;
            if (String.IsNullOrEmpty(mediaPath) || !File.Exists(mediaPath))
            {
                await _mediaService.GetImage(media, null, "", true, true, null, true, "");
                mediaPath = media.DownloadedPath;
            }

            this.HasAssignedImage = true;
            this.CurrentAssignedImagePath = mediaPath;
        }

        /// <summary>
        /// Copies the position computed by GetObservationPosition back into the observation and
        /// saves it. Nothing happens without a browser view model, a current plan or a selected
        /// observation, or when the position is null, which is what the base implementation
        /// returns.
        /// </summary>
        public void GetPosition()
        {
            if (browserviewModel == null)
            {
                return;
            }
            if (browserviewModel.CurrentPlan == null)
            {
                return;
            }
            if (CurrentObservation == null)
            {
                return;
            }

            // The returned list is read as x at index 0 and y at index 1.
            List<double> position = GetObservationPosition(CurrentObservation);

            if (position != null)
            {
                //Save only if positions are modified
                double x = position[0];
                double y = position[1];

                if (IsFactorModified(CurrentObservation.PositionX, x) || IsFactorModified(CurrentObservation.PositionY, y))
                {
                    CurrentObservation.PositionX = x;
                    CurrentObservation.PositionY = y;

                    WriteObservation();
                }
            }
        }
        /// <summary>
        /// A missing stored coordinate always counts as changed; otherwise, differences up to 1e-06
        /// are ignored. For example, a stored 0.25 and a new 0.2500004 differ by 4e-7, so nothing
        /// is saved; a new 0.250002 differs by 2e-6 and is saved.
        /// </summary>
        private bool IsFactorModified(double? orig, double newVal)
        {
            if (!orig.HasValue)
            {
                return true;
            }

            return Math.Abs(orig.Value - newVal) > 1e-06;
        }

        
        /// <summary>
        /// The sender is the handle code of the selected item, given as a string. Without a browser
        /// view model or plan, both selections are cleared without logging; a null sender clears
        /// only the observation. When a plan observation matches, it becomes current, the rollback
        /// values are reset from it, and statuses, images and bound lists are refreshed; with no
        /// match, the previous selection stays in place.
        /// </summary>
        public async Task ObservationChanged(object sender, EventArgs e)
        {
            if (this.browserviewModel == null)
            {
                this.CurrentObservation = null;
                this.CurrentFormInstance = null;
                return;
            }
            if (this.browserviewModel.CurrentPlan == null)
            {
                this.CurrentObservation = null;
                this.CurrentFormInstance = null;
                return;
            }
            _fc1Logger.Begin("ItemsPaletteViewModelBase/ObservationChanged",
                   this.CurrentProject?.Organization?.Id,
                   this.CurrentProject?.Id,
                   _loginService.CurrentUser.FcUserId);

            if (sender == null)
            {
                this.CurrentObservation = null;
                NotifyOfPropertyChange("CurrentObservation");
                _fc1Logger.End();
                return;
            }

            // The cast requires the sender to be a string; Replace then removes every '#', not
            // only a leading one, so "#A12" becomes "A12" and "#A#2" becomes "A2".
            string legacyId = (string)sender;

            //Remove the '#' from the handle code only if it is present
            if (legacyId.StartsWith("#"))
                legacyId = legacyId.Replace("#", "");

            foreach (Observation obs in this.browserviewModel.CurrentPlan.Observations)
            {
                if (obs.LegacyId == legacyId)
                {
                    _fc1Logger.Information(FC1LoggerForWhat.Nothing, $"ItemsPaletteViewModelBase/ObservationChanged Found observation {legacyId}");
                    
                    this.CurrentObservation = obs;
                    // These copies are what ChangePhase, ChangeCompany and ChangeAssignee restore
                    // if the user then picks a disabled entry.
                    _savedPhase = obs.Phase;
                    _savedCompany = obs.AssignedToCompany;
                    _savedAssignee = obs.AssignedTo;

                    SetStatuses(obs);

                    // Reset before the optional avatar load, so an observation without an assignee
                    // does not keep the previous observation's flag.
                    this.HasAssignedImage = false;
                    this.NotifyOfPropertyChange("HasAssignedImage");

                    if ((this.CurrentObservation != null) &&
                        (this.CurrentObservation.AssignedTo != null))
                    {
                        await GetAssignedImagePath(this.CurrentObservation.AssignedTo);
                    }

                    // HasImage reflects only whether media exist, before any download; the image
                    // path itself is filled in by GetImagePath, which may wait on the media
                    // service.
                    if (CurrentObservation == null || CurrentObservation.MediaResources == null || !CurrentObservation.MediaResources.Any())
                    {
                        HasImage = false;
                        NotifyOfPropertyChange("HasImage");
                    }
                    else
                    {
                        HasImage = true;
                        NotifyOfPropertyChange("HasImage");

                        await GetImagePath();
                    }

                    NotifyPropertiesItems();
                    break;
                }
            }
            _fc1Logger.End();
        }

        /// <summary>
        /// The list getters build new lists on each read, so these notifications make bound
        /// selectors rebuild their items and re-read the selected values.
        /// </summary>
        private void NotifyPropertiesItems()
        {
            this.NotifyOfPropertyChange("CurrentProject");
            this.NotifyOfPropertyChange("CurrentObservation");
            this.NotifyOfPropertyChange("CurrentPriority");
            this.NotifyOfPropertyChange("CurrentMembers");
            this.NotifyOfPropertyChange("CurrentPhases");
            this.NotifyOfPropertyChange("CurrentCompanies");
            this.NotifyOfPropertyChange("CurrentTrades");
            this.NotifyOfPropertyChange("HasInputTrade");
            this.NotifyOfPropertyChange("HasInputDesignation");

        }

        /// <summary>
        /// Takes only the update time and updater id from the copy returned by the service, then
        /// sets UpdatedBy to the project member with that user id; if no member matches, UpdatedBy
        /// keeps its old value.
        /// </summary>
        private void MergeValues(Observation newObs)
        {
            CurrentObservation.UpdateAt = newObs.UpdateAt;
            CurrentObservation.UpdatedById = newObs.UpdatedById;

            foreach (User u in CurrentProject.Members)
            {
                if (u.FcUserId == CurrentObservation.UpdatedById)
                {
                    CurrentObservation.UpdatedBy = u;
                    break;
                }

            }
        }

#region function to implement
        /// <summary>
        /// Returns the observation's position on the plan as x then y; the base version returns
        /// null, which makes GetPosition do nothing.
        /// </summary>
        public virtual List<double> GetObservationPosition(Observation observation)
        {
            return null;
        }
#endregion


        /// <summary>
        /// Saves synchronously: the service call runs on a thread-pool task, and the calling thread
        /// waits for its result. On success, the update metadata is merged, the current phase,
        /// company and assignee become the new rollback values, and the bound properties are
        /// refreshed; needRedraw also calls RaiseEventObservationSaved. Any exception, including
        /// one wrapped by the waited task, goes to ExceptionManager, and the rollback values stay
        /// unchanged.
        /// </summary>
        public void WriteObservation(bool needRedraw = false)
        {
            try
            {
                var newObservation = Task.Run(() => _observationService.ModifyObservationSave(CurrentProject, CurrentObservation, _loginService.CurrentUser.AccessToken)).Result;
               
                MergeValues(newObservation);
                _savedPhase = CurrentObservation.Phase;
                _savedCompany = CurrentObservation.AssignedToCompany;
                _savedAssignee = CurrentObservation.AssignedTo;

                NotifyPropertiesItems();

                if (needRedraw)
                {
                    RaiseEventObservationSaved(CurrentObservation);
                }
            }

            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Hook for subclasses, called after a save that asked for a redraw; the base version does
        /// nothing.
        /// </summary>
        public virtual void RaiseEventObservationSaved(Observation observation) { }

        /// <summary>
        /// Mirrors ObservationChanged for form instances, except that a null sender clears only the
        /// form instance, and no status or observation image is loaded.
        /// </summary>
        public async Task FormInstanceChanged(object sender, EventArgs e)
        {
            if (this.browserviewModel == null)
            {
                this.CurrentObservation = null;
                this.CurrentFormInstance = null;
                return;
            }
            if (this.browserviewModel.CurrentPlan == null)
            {
                this.CurrentObservation = null;
                this.CurrentFormInstance = null;
                return;
            }
            _fc1Logger.Begin("ItemsPaletteViewModelBase/FormInstanceChanged",
                   this.CurrentProject?.Organization?.Id,
                   this.CurrentProject?.Id,
                   _loginService.CurrentUser.FcUserId);

            if (sender == null)
            {
                this.CurrentFormInstance = null;
                NotifyOfPropertyChange("CurrentFormInstance");
                _fc1Logger.End();
                return;
            }

            string legacyId = (string)sender;

            //Remove the '#' from the handle code only if it is present
            if (legacyId.StartsWith("#"))
                legacyId = legacyId.Replace("#", "");

            foreach (FormInstance fi in this.browserviewModel.CurrentPlan.FormInstances)
            {
                if (fi.LegacyId == legacyId)
                {
                    _fc1Logger.Information(FC1LoggerForWhat.Nothing, $"ItemsPaletteViewModelBase/FormInstanceChanged Found observation {legacyId}");
                    
                    // Selecting an instance also changes it: a null assignee or company is
                    // replaced by an empty object, so bindings on their members have something to
                    // read.
                    this.CurrentFormInstance = fi;

                    //Manage empty properties
                    if (this.CurrentFormInstance.Assignee == null) this.CurrentFormInstance.Assignee = new User();
                    if (this.CurrentFormInstance.AssignedToCompany == null) this.CurrentFormInstance.AssignedToCompany = new Company();

                    NotifyOfPropertyChange("CurrentFormInstance");
                    NotifyOfPropertyChange("CurrentDesign");
                    NotifyOfPropertyChange("FormInstanceHasNoDesignation");
                    NotifyOfPropertyChange("CurrentPriority");


                    this.HasAssignedImage = false;

                    this.NotifyOfPropertyChange("HasAssignedImage");

                    if ((this.CurrentFormInstance != null) &&
                        (this.CurrentFormInstance.Assignee != null))
                    {
                        await GetAssignedImagePath(this.CurrentFormInstance.Assignee);
                    }

                    break;
                }
            }
            _fc1Logger.End();
        }

        /// <summary>
        /// Opens the web page of the most specific selection: the form instance first, then the
        /// observation, and otherwise the project.
        /// </summary>
        public void GoWebItem()
        {
            //If FormInstance WebUrl
            if(this.CurrentFormInstance != null)
            {
                GoWebFormInstance();
                return;
            }

            //Else Observation WebUrl
            if (this.CurrentObservation != null)
            {
                GoWebObservation();
                return;
            }

            //Else Project WebUrl
            GoWebProject();


        }

        public void GoWebObservation()
        {
            _fc1Logger.Begin("ItemsPaletteViewModelBase/GoWebObservation",
                   this.CurrentProject.Organization?.Id,
                   this.CurrentProject?.Id,
                   _loginService.CurrentUser.FcUserId);

            var url = _pluginContextService.GetObservationWebUrl(CurrentProject.OrganizationId, CurrentProject.Id, CurrentObservation.ModuleId.ToString(), CurrentObservation.Id.ToString());
            // Setting UseShellExecute to true lets the operating system open the URL with its
            // default handler instead of starting it as an executable.
            Process.Start(new ProcessStartInfo(url)
            {
                UseShellExecute = true
            });

            _fc1Logger.End();
        }


        public void GoWebFormInstance()
        {
            _fc1Logger.Begin("ItemsPaletteViewModelBase/GoWebFormInstance",
                   this.CurrentProject?.Organization?.Id,
                   this.CurrentProject?.Id,
                   _loginService.CurrentUser.FcUserId);

            var url = _pluginContextService.GetFormInstanceWebUrl(CurrentProject.OrganizationId, CurrentProject.Id, CurrentFormInstance.ModuleId.ToString(), CurrentFormInstance.Id.ToString());
            Process.Start(new ProcessStartInfo(url)
            {
                UseShellExecute = true
            });

            _fc1Logger.End();
        }

        public void GoWebProject()
        {
            _fc1Logger.Begin("ItemsPaletteViewModelBase/GoWebProject",
                   this.CurrentProject?.Organization?.Id,
                   this.CurrentProject?.Id,
                   _loginService.CurrentUser.FcUserId);


            var url = _pluginContextService.GetProjectWebUrl(CurrentProject.OrganizationId, CurrentProject.Id);
            Process.Start(new ProcessStartInfo(url)
            {
                UseShellExecute = true
            });
            _fc1Logger.End();
        }
        public bool IsDarkTheme { get; set; }

        /// <summary>
        /// Declared for subclasses; the flag passed in tells whether the dark theme is wanted.
        /// </summary>
        public abstract void UpdateTheme(bool isDarkTheme);
        #region Theme color properties

        public string BackgroundTabColor
        {
            get { return _backgroundTabColor; }
            set
            {
                _backgroundTabColor = value;
                OnPropertyChanged(nameof(BackgroundTabColor));
            }
        }

        public string BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }

        public string BackgroundOverColor
        {
            get { return _backgroundOverColor; }
            set
            {
                _backgroundOverColor = value;
                OnPropertyChanged(nameof(BackgroundOverColor));
            }
        }

        public string TitleColor
        {
            get { return _titleColor; }
            set
            {
                _titleColor = value;
                OnPropertyChanged(nameof(TitleColor));
            }
        }

        public string TextColor
        {
            get { return _textColor; }
            set
            {
                _textColor = value;
                OnPropertyChanged(nameof(TextColor));
            }
        }

        public string RectangleBackColor
        {
            get { return _rectangleBackColor; }
            set
            {
                _rectangleBackColor = value;
                OnPropertyChanged(nameof(RectangleBackColor));
            }
        }

        public string BackgroundModuleColor
        {
            get { return _backgroundModuleColor; }
            set
            {
                _backgroundModuleColor = value;
                OnPropertyChanged(nameof(BackgroundModuleColor));
            }
        }
         public string BackgroundModuleBorderColor
        {
            get { return _backgroundModuleBorderColor; }
            set
            {
                _backgroundModuleBorderColor = value;
                OnPropertyChanged(nameof(BackgroundModuleBorderColor));
            }
        }

        public string SeparatorColor
        {
            get { return _separatorColor; }
            set
            {
                _separatorColor = value;
                OnPropertyChanged(nameof(SeparatorColor));
            }
        }

        #endregion Theme color properties
    }
}
