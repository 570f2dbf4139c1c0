/*
 * Drives the project-picker dialog. It loads the user's organizations and keeps a
 * most-recently-used list of their IDs, saved through the organization service. The remembered
 * organizations are shown first, and the list is topped up to NumberOfDisplayedOrga; a chooser
 * window offers the rest. Picking an organization, whether from Initialize, the
 * CurrentOrganization setter or the chooser's static event, runs ChangeCurrentOrganization. That
 * method fetches the subscription, workspaces and projects, and a load counter stops an older,
 * slower load from overwriting a newer one. Projects reach the UI through a WPF default collection
 * view that filters on search text, selected workspaces and closed status.
 */
using Caliburn.Micro;
using ZENVERO.BusinessLogic;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.CommonViews.ViewModels.Generic;
using ZENVERO.CommonViews.ViewModels.PlansAndFolders;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;
using BELNOVIK.Switch.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using ZENVERO.Utils.ViewModels;
using System.Threading.Tasks;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace ZENVERO.CommonViews.ViewModels
{
    /// <summary>
    /// Modele de vue pour la boite de dialogue de choix des projets.
    /// </summary>
    /// <remarks>Le mot projet doit s'entendre comme le projet d'une société</remarks>
    public class ProjectManagerViewModel : ViewModelBase
    {
        #region membres privés
        /// <summary>
        /// Une référence pour l'interface du service gérant les logins.
        /// </summary>
        private readonly ILoginService _loginService;

        /// <summary>
        /// Référence sur le service gérant la langue choisie.
        /// </summary>
        private readonly IMultiLanguagesService _multiLanguagesService;

        /// <summary>
        /// Référence sur le service gérant les informations sur les organisations.
        /// </summary>
        private readonly IOrganizationService _organizationService;

        /// <summary>
        /// Référence sur le service gérant les informations sur les projets.
        /// </summary>
        private readonly IProjectService _projectService;

        /// <summary>
        /// Référence sur le service de contexte du plugin.
        /// </summary>
        private readonly IPluginContextService _pluginContextService;

        /// <summary>
        /// Le service contenant les informations de connexion.
        /// </summary>
        private readonly IContextService _contextService;

        /// <summary>
        /// Référence sur le service gérant les utilisateurs
        /// </summary>
        private readonly IUserService _userService;

        /// <summary>
        /// Référence sur le service gérant les worspaces
        /// </summary>
        private readonly IWorkspaceService _workspaceService;

        private readonly IFC1Logger _fc1Logger;

        /// <summary>
        /// Chooser for organizations that are not shown as buttons. It is taken once from IoC in
        /// the constructor and reused by every SelectOrganizations call, and its
        /// CurrentOrganization is read when its change event fires.
        /// </summary>
        private OrganizationChoiceViewModel windowChoice;

        private bool _waiting;

        private Organization _currentOrganization;

        private Subscription _currentSubscription;

        private Project _currentProject;

        /// <summary>
        /// Incremented at the start of each organization load. After each await,
        /// ChangeCurrentOrganization compares its captured copy with this value and abandons the
        /// load if a newer one has started. Example: loads 1 and 2 start, and load 1's subscription
        /// arrives after load 2 began, so load 1 returns without touching anything.
        /// </summary>
        private int _organizationLoadVersion;

        /// <summary>
        /// Placeholder workspace with Id Guid.Empty that stands for projects with no workspace. It
        /// is rebuilt on each organization load and is appended to the workspace tree only while
        /// the chooser dialog is open. Selecting it puts Guid.Empty into SelectedWorkspacesIds,
        /// which is what CustomFilter matches for workspace-less projects.
        /// </summary>
        public Workspace NoWorkSpace;

        /// <summary>
        /// Default view over the current Projects instance. It is null until first requested and is
        /// replaced by SetCollectionFilter whenever Projects is replaced.
        /// </summary>
        ICollectionView _projectCollectionView = null;

        /// <summary>
        /// Organization IDs in most-recently-used order. After GenerateOrganizationList, its
        /// leading entries match Organisations item by item, and CurrentOrgaChanged relies on this
        /// when it drops index 5 of both lists.
        /// </summary>
        private List<string> SelectedOrganizationsId { get; set; } = new List<string>();
        public ObservableCollection<Project> Projects { get; set; } = new ObservableCollection<Project>();
        /// <summary>
        /// IDs of SelectedWorkspaces, rebuilt by UpdateFlatList. An empty list means no workspace
        /// filtering.
        /// </summary>
        public List<Guid> SelectedWorkspacesIds { get; set; } = new List<Guid>();
        /// <summary>
        /// Selected nodes gathered from any depth of the workspace tree, plus NoWorkSpace when it
        /// is chosen.
        /// </summary>
        public List<Workspace> SelectedWorkspaces { get; set; } = new List<Workspace>();
        /// <summary>
        /// Number of organization buttons filled automatically. IsButtonSelectVisible shows the
        /// chooser button once the user has more organizations than this.
        /// </summary>
        private int NumberOfDisplayedOrga = 6;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructeur de la classe.
        /// </summary>
        /// <param name="windowManager">Fenêtre de l'interface graphique, prise en charge par le framework Caliburn, référence au framework d'interface graphique.</param>
        /// <param name="multiLanguagesService">Le service de gestion de la langue de l'IHM du plugin.</param>
        /// <param name="loginService">Le service gérant les logins.</param>
        /// <param name="organizationService">Le service gérant les informations sur les organisations.</param>
        /// <param name="projectService">Le service gérant les informations sur les projets.</param>
        /// <param name="pluginContextService">Service contenant les informations de connexion</param>
        /// <param name="contextService">Le service contenant les informations de connexion.</param>
        /// <param name="userService">Le service gérant les informations sur les utilisateurs.</param>

        public ProjectManagerViewModel(IWindowManager windowManager, IMultiLanguagesService multiLanguagesService, ILoginService loginService, IOrganizationService organizationService, IProjectService projectService, IPluginContextService pluginContextService, IContextService contextService, IUserService userService, IWorkspaceService workspaceService, IFC1Logger fC1Logger)
            : base(windowManager)
        {
            _multiLanguagesService = multiLanguagesService;

            _loginService = loginService;
            _organizationService = organizationService;
            _projectService = projectService;

            _pluginContextService = pluginContextService;

            _contextService = contextService;

            _userService = userService;

            _workspaceService = workspaceService;

            _fc1Logger = fC1Logger;

            windowChoice = IoC.Get<OrganizationChoiceViewModel>();
            // The event is static, so this instance stays referenced by it. The handler reads
            // windowChoice rather than the sender.
            OrganizationChoiceViewModel.InstanceChangedEvent += CurrentOrgaChanged;
        }
        #endregion

        /// <summary>
        /// Screen point of the last click, set from outside. SelectOrganizations and
        /// GetSelectedWorkspaces place their popups relative to it.
        /// </summary>
        public Point ClickPosition { get; set; }
        public bool Waiting
        {
            get
            {
                return _waiting;
            }
            set
            {
                ThenChangeWaiting(value);
            }
        }
        void ThenChangeWaiting(bool value)
        {
            _waiting = value;
            // The notification fires on every set, even when the value is unchanged.
            OnPropertyChanged(nameof(Waiting));
        }

        /// <summary>
        /// Propriété encapsulée ObservableCollection contenant la liste des organisations de l'utilisateur
        /// </summary>
        public ObservableCollection<Organization> AllOrganisations { get; set; }
        public ObservableCollection<Organization> Organisations { get; set; }

        public Organization CurrentOrganization
        {
            get
            {
                return _currentOrganization;
            }
            set
            {
                // Routes through ThenCurrentOrganizationChange, so assigning the organization that
                // is already current triggers no reload.
                ThenCurrentOrganizationChange(value);
            }
        }

        /// <summary>
        /// Propriété encapsulée récupérant les données de souscription pour l'organisation séléctionnée
        /// </summary>
        public Subscription CurrentSubscription
        {
            get
            {
                return _currentSubscription;
            }
        }

        public bool IsButtonSelectVisible
        {
            get
            {
                // Example: with 7 organizations and NumberOfDisplayedOrga at 6, this is true.
                return AllOrganisations != null && AllOrganisations.Count > NumberOfDisplayedOrga;
            }
        }

        /// <summary>
        /// Méthode effectuant les requetes pour obtenir les infos de l'organisation anciennement OrganizationChange, appelé lors de l'initialisation ou du changement d'organisation
        /// </summary>
        async void ThenCurrentOrganizationChange(Organization value)
        {
            // Null clears the selection without loading anything. A different Id starts a full
            // reload; the same Id is ignored, so rebinding does not refetch.
            if (value == null)
            {
                _currentOrganization = null;
                OnPropertyChanged(nameof(CurrentOrganization));
            }
            else
            if (_currentOrganization == null || _currentOrganization.Id != value.Id)
            {
                _currentOrganization = value;
                ChangeCurrentOrganization();
            }
        }

        /// <summary>
        /// Loads everything that depends on _currentOrganization, which callers must set
        /// beforehand. Because it is async void, it returns to the caller at its first await, so
        /// callers cannot wait for the load to finish.
        /// </summary>
        async void ChangeCurrentOrganization()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Business, $"ProjectManagerViewModel/ChangeCurrentOrganization to {CurrentOrganization.Id}");
            NotifyOfPropertyChange(nameof(CurrentOrganization));

            // Moves the ID to the front and saves the list. Example: [B, A, C] with A chosen
            // becomes [A, B, C]; an ID not yet listed is simply inserted at the front.
            SelectedOrganizationsId.Remove(_currentOrganization.Id);
            SelectedOrganizationsId.Insert(0, _currentOrganization.Id);
            SaveSelectedOrganizationsId();

            // Captures this load's number. Each check below discards the results if another
            // organization was picked during the await.
            var loadVersion = ++_organizationLoadVersion;
            _currentSubscription = await _organizationService.GetOrganizationSubscription(_loginService.CurrentUser, _currentOrganization.Id);
            if (loadVersion != _organizationLoadVersion)
            {
                return;
            }

            OnPropertyChanged(nameof(OrganizationError));
            OnPropertyChanged(nameof(CurrentSubscription));

            // Replaces the old projects at once. The default view must be fetched again because
            // WPF keys it to the collection instance.
            Projects = new ObservableCollection<Project>();
            SetCollectionFilter();
            Waiting = false;

            // Workspaces and projects are fetched only when there is no organization error, i.e.
            // an Enterprise subscription or a delivery user; otherwise Projects stays empty.
            if (!OrganizationError)
            {
                Waiting = true;
                NotifyOfPropertyChange(nameof(WithProjects));

                Waiting = true;
                try
                {
                    // The placeholder gets a localized name and Guid.Empty as its Id.
                    NoWorkSpace = new Workspace
                    {
                        Id = Guid.Empty,
                        Name = _multiLanguagesService.GetString("cad.no_workspace"),
                        HasChildren = false
                    };

                    var listWS = await _workspaceService.GetAllWorkspaces(CurrentOrganization, _loginService.CurrentUser.AccessToken);
                    if (loadVersion != _organizationLoadVersion)
                    {
                        return;
                    }
                    CurrentOrganization.Workspaces = listWS.ToList();

                    // Restores the saved workspace selection for this organization, then refreshes
                    // the IDs the filter uses.
                    SelectedWorkspaces.Clear();
                    ReadWSList();
                    UpdateFlatList();

                    NotifyOfPropertyChange(nameof(CurrentOrganization));
                }
                catch (Exception ex)
                {
                    // Workspace failures are handled here so that the project load below still
                    // runs.
                    ExceptionManager.HandleException(ex);
                }

                try
                {
                    var newProjects = await _projectService.GetAllProjects(_currentOrganization);
                    if (loadVersion != _organizationLoadVersion)
                    {
                        return;
                    }
                    // Resolves a display name for every project that references a workspace,
                    // searching the whole tree.
                    foreach (var project in newProjects)
                    {
                        if (project.WorkSpaceId is not null)
                        {
                            GetWorkspaceName(project, CurrentOrganization.Workspaces);
                        }
                    }

                    Projects.AddRange(newProjects);
                }
                catch (Exception ex)
                {
                    ExceptionManager.HandleException(ex);
                }

                // SetCollectionFilter must follow the new Projects collection, since the default
                // view is tied to that instance.
                TextSearch = "";
                SetCollectionFilter();

                Waiting = false;
            }

            // These notifications fire whether or not the loads ran, so the UI picks up the new
            // collection, its view and the cleared search.
            NotifyOfPropertyChange(nameof(Projects));
            NotifyOfPropertyChange(nameof(WithProjects));
            NotifyOfPropertyChange(nameof(TextSearch));
            NotifyOfPropertyChange(nameof(ProjectCollectionView));
        }

        /// <summary>
        /// Sets WorkspaceName from the workspace whose Id equals project.WorkSpaceId. It checks the
        /// given level first, then searches depth-first through children and stops once a name is
        /// set. Example: for tree A{B{C}} and WorkSpaceId C, level A misses, the recursion into A
        /// misses at B, and the recursion into B finds C. If a name is already set, the children
        /// are not searched.
        /// </summary>
        private void GetWorkspaceName(Project project, List<Workspace> workspaces)
        {
            foreach (var item in workspaces)
            {
                if (item.Id == project.WorkSpaceId)
                {
                    project.WorkspaceName = item.Name;
                }
            }
            if (project.WorkspaceName == null)
            {
                foreach (var item in workspaces)
                {
                    if(item.HasChildren)
                    {
                        GetWorkspaceName(project, item.Children);
                    }
                    if(project.WorkspaceName != null)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Le projet choisi par l'utilisateur.
        /// </summary>
        public Project CurrentProject
        {
            get
            {
                // Never returns null. Before a project is chosen, each read returns a new empty
                // Project.
                return _currentProject ?? new Project();
            }
            set
            {
                ThenChangeProject(value);
            }
        }

        /// <summary>
        /// La méthode associée lorsque l'on souhaite changer de projet
        /// </summary>
        void ThenChangeProject(Project value)
        {
            // Null is ignored. When the service's stored copy of the project is found, its Locale
            // and IsOccupiedSiteRenovation are copied onto the chosen instance.
            if (value != null)
            {
                _fc1Logger.Information(FC1LoggerForWhat.Business, $"ProjectManagerViewModel/ThenChangeProject to {value.Id}");
                var valueToSave = _projectService.GetProject(value.Id);

                if(valueToSave != null)
                {
                    value.Locale = valueToSave.Locale;
                    value.IsOccupiedSiteRenovation = valueToSave.IsOccupiedSiteRenovation;
                }
                // Delivery users skip the check. Otherwise the editor check runs on a thread-pool
                // task, and .Result blocks this thread until it finishes; any failure arrives
                // wrapped in an AggregateException.
                var isEditor = IsUserDelivery || Task.Run(() => _userService.IsProjectEditor(valueToSave, _loginService.CurrentUser.FcUserId, _loginService.CurrentUser.AccessToken)).Result;

                // Only an editor's choice is kept: it becomes the static Project.Instance and
                // DialogResult is set to true. Otherwise a warning is shown without waiting for it
                // to close, and no project is stored.
                if (isEditor)
                {
                    _currentProject = value;
                    Project.Instance = value;
                    DialogResult = true;
                }
                else
                {
                    AvertViewModel vm = IoC.Get<AvertViewModel>();
                    vm.DisplayCancel = false;
                    vm.Title = _multiLanguagesService.GetString("project.download.error.forbidden.title");
                    vm.Message = _multiLanguagesService.GetString("project.download.error.forbidden.message");
                    vm.Description = _multiLanguagesService.GetString("project.download.error.forbidden.description");
                    IoC.Get<IWindowManager>().ShowDialogAsync(vm);
                }
            }
        }

        public bool IsUserDelivery { get; set; }
        public bool OrganizationError
        {
            get
            {
                // True unless the user is a delivery user or the subscription's OfferType equals
                // Enterprise in any letter case. Example: "enterprise" gives false, while a
                // missing subscription or an empty OfferType gives true.
                return !IsUserDelivery && (_currentSubscription == null || string.IsNullOrEmpty(_currentSubscription.OfferType) || !_currentSubscription.OfferType.Equals("Enterprise", StringComparison.InvariantCultureIgnoreCase));
            }
        }

        public bool WithProjects
        {
            get
            {
                return Projects.Count > 0;
            }
        }

        /// <summary>
        /// TextSearch and WithClosed raise no notifications. After changing either one, call
        /// SetFilter to run CustomFilter again.
        /// </summary>
        public string TextSearch { get; set; }

        public bool WithClosed { get; set; }

        /// <summary>
        /// Lit la liste des identifiants d'organization sélectionné
        /// </summary>
        void ReadSelectedOrganizationsId()
        {
            SelectedOrganizationsId = _organizationService.ReadSelectedIdsList();
        }

        /// <summary>
        /// Permet de sauvegarder la liste des identifiants d'organizations sélectionné
        /// </summary>
        void SaveSelectedOrganizationsId()
        {
            _organizationService.SaveSelectedIdsList(SelectedOrganizationsId);
        }

        /// <summary>
        /// Retire de la liste des identifiants sélectionnés ceux qui ne correspondent à aucune organisation de l'utilisateur
        /// </summary>
        void CleanSelectedOrganisationList()
        {
            // Removals are collected first because removing from a List while enumerating it
            // throws InvalidOperationException. AllOrganisations must already be loaded.
            var toRemove = new List<string>();
            foreach (var id in SelectedOrganizationsId)
            {
                bool found = false;
                foreach (var organization in AllOrganisations)
                {
                    if (organization.Id == id)
                    {
                        found = true;
                    }
                }
                if (!found)
                {
                    toRemove.Add(id);
                }
            }
            foreach (var id in toRemove)
            {
                SelectedOrganizationsId.Remove(id);
            }
        }

        /// <summary>
        /// Appelé la fonction qui génére la liste des bouttons d'organization
        /// </summary>
        void GenerateOrganizationList()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Business, $"ProjectManagerViewModel/GenerateOrganizationList");
            // Remembered organizations go first in saved order, then others in AllOrganisations
            // order until NumberOfDisplayedOrga is reached. Example: saved [C], organizations A to
            // G, six shown: the buttons are C, A, B, D, E, F and the IDs become [C, A, B, D, E,
            // F].
            Organisations = new ObservableCollection<Organization>();

            // Drops remembered IDs of organizations the user no longer has, so the loops below see
            // only valid IDs.
            CleanSelectedOrganisationList();
            // Set the upper part of the list
            foreach (var id in SelectedOrganizationsId)
            {
                foreach (var node in AllOrganisations)
                {
                    if (node.Id == id)
                    {
                        Organisations.Add(node);
                    }
                }
            }

            // Fill end part of the list
            if (Organisations.Count < NumberOfDisplayedOrga)
            {
                foreach (var organization in AllOrganisations)
                {
                    if (!SelectedOrganizationsId.Contains(organization.Id))
                    {
                        Organisations.Add(organization);
                        // Filler IDs are appended as well, which keeps the ID order aligned with
                        // Organisations.
                        SelectedOrganizationsId.Add(organization.Id);
                    }
                    if (Organisations.Count >= NumberOfDisplayedOrga)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Initialiser les Organizations du ProjectManager lors du premier démarrage du programme ou en cas de refresh
        /// </summary>
        public async void Initialize()
        {
            try
            {
                _fc1Logger.Information(FC1LoggerForWhat.Business, $"ProjectManagerViewModel/Initialize");
                Waiting = true;
                OnPropertyChanged(nameof(Waiting));

                IsUserDelivery = await _userService.IsUserFromDelivery(_loginService.CurrentUser);

                var organizations = await _organizationService.GetUserOrganizations(_loginService.CurrentUser);

                AllOrganisations = new ObservableCollection<Organization>();

                AllOrganisations.AddRange(organizations);

                await _organizationService.GetOrganizationsImages(AllOrganisations);

                // Reading, merging and then saving makes sure the filler IDs added by
                // GenerateOrganizationList are persisted.
                ReadSelectedOrganizationsId();
                GenerateOrganizationList();
                SaveSelectedOrganizationsId();

                OnPropertyChanged(nameof(Organisations));
                OnPropertyChanged(nameof(IsButtonSelectVisible));


                // The first button becomes current; First throws when the user has no
                // organization, and the catch below reports it. Setting the field directly skips
                // the same-Id check, so a refresh always reloads.
                _currentOrganization = Organisations.First();
                ChangeCurrentOrganization();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex);
            }
            finally
            {
                // Runs once ChangeCurrentOrganization reaches its first await, not when its loads
                // finish.
                Waiting = false;
                OnPropertyChanged(nameof(Waiting));
            }
        }

        /// <summary>
        /// Lance la fenètre de sélection des organizations
        /// </summary>
        public void SelectOrganizations()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Business, $"ProjectManagerViewModel/SelectOrganizations call");
            // Example: a click at (100, 200) gives top 170 and left 130.
            int top = (int)ClickPosition.Y - 30;
            int left = (int)ClickPosition.X + 30;

            // The chooser gets its own collection holding the same Organization objects, so
            // changes to that collection leave AllOrganisations unchanged.
            var organizationsCopy = new ObservableCollection<Organization>();
            organizationsCopy.AddRange(AllOrganisations);

            windowChoice.Initialize(organizationsCopy);

            windowChoice.Show(top, left);
        }

        /// <summary>
        /// Cette fonction permet de changer l'organization liée aux projets affichés
        /// </summary>
        protected void CurrentOrgaChanged(object sender, EventArgs e)
        {
            //Get the new ewnOrganization
            var newOrganization = windowChoice.CurrentOrganization;

            //Check if the new organization is alredy in the list
            var checkContain = Organisations.FirstOrDefault(o => o.Id == newOrganization.Id);

            //Change it local configuration to reflect the recent changes
            if (checkContain != null)
                SelectedOrganizationsId.Remove(checkContain.Id);
            else
                SelectedOrganizationsId.RemoveAt(5);

            // When the new organization was not shown, index 5 (the sixth, last auto-filled slot)
            // was dropped from both lists, which requires each list to hold at least six entries.
            // Example: with A to F shown and G chosen, the list becomes G, A, B, C, D, E.
            SelectedOrganizationsId.Insert(0, newOrganization.Id);

            SaveSelectedOrganizationsId();

            if(checkContain != null)
                Organisations.Remove(checkContain);
            else
                Organisations.RemoveAt(5);

            Organisations.Insert(0, newOrganization);

            OnPropertyChanged(nameof(Organisations));

            // Reloads only if the Id differs from the current organization.
            ThenCurrentOrganizationChange(newOrganization);
        }

        public void CreateProject()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Business, $"ProjectManagerViewModel/CreateProject");
            // UseShellExecute lets the operating system open the URL with its default handler.
            // Abort then reports cancellation through DialogResult.
            Process.Start(new ProcessStartInfo(_pluginContextService.GetProjectCreationUrl(CurrentOrganization.Id)) { UseShellExecute = true });
            Abort();
        }

        public void AskForOrganizationUpgrade()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Business, $"ProjectManagerViewModel/AskForOrganizationUpgrade");
            // Same pattern as CreateProject, using the organization page URL.
            Process.Start(new ProcessStartInfo(_pluginContextService.GetOrganizationUrl(CurrentOrganization.Id)) { UseShellExecute = true }); ;
            Abort();
        }

        public void Abort()
        {
            DialogResult = false;
        }

        public bool HasSelectedWorkspaces
        {
            get
            {
                return SelectedWorkspacesIds.Any();
            }
        }

        public void GetSelectedWorkspaces()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Business, $"ProjectManagerViewModel/GetSelectedWorkspaces call");

            int top = (int)ClickPosition.Y + 60;
            int left = (int)ClickPosition.X - 75;

            ChoiceWorkspacesViewModel choiceWorkspacesViewModel = IoC.Get<ChoiceWorkspacesViewModel>();
            // NoWorkSpace is appended as the last root so the chooser offers it. RemoveEmpty later
            // removes the last root, so nothing else may be appended in between.
            CurrentOrganization.Workspaces.Add(NoWorkSpace);

            // Copies every Selected flag into PreviousSelected so a cancel can restore them.
            SaveSelectedWorkspaces(true);

            choiceWorkspacesViewModel.InitializeDatas(CurrentOrganization.Workspaces);
            choiceWorkspacesViewModel.ShowDialog(top, left);

            // The result is read right after ShowDialog returns. On confirm, the selected nodes
            // (including NoWorkSpace) are gathered and the IDs are updated before saving. The
            // placeholder is then removed from the tree, but its Guid.Empty stays in the IDs when
            // it was chosen.
            if (choiceWorkspacesViewModel.DialogResult == true)
            {
                SelectedWorkspaces.Clear();
                foreach (var ws in CurrentOrganization.Workspaces)
                {
                    AddToFlatList(SelectedWorkspaces, ws);
                }
                UpdateFlatList();
                _workspaceService.SaveSelected(CurrentOrganization, SelectedWorkspacesIds);
                RemoveEmpty();
                UpdateFlatList();
            }
            else
            {
                // On cancel, the flags saved before the dialog are put back.
                SaveSelectedWorkspaces(false);
                RemoveEmpty();
            }

        }

        private void RemoveEmpty()
        {
            // Removes the last root, which must be the NoWorkSpace appended by
            // GetSelectedWorkspaces.
            CurrentOrganization.Workspaces.Remove(CurrentOrganization.Workspaces.Last());
        }

        private void AddToFlatList(List<Workspace> flatList, Workspace ws)
        {
            // Pre-order walk that collects every selected node whatever its parent's state. A
            // selected parent does not pull in its children.
            if (ws.Selected)
            {
                flatList.Add(ws);
            }
            if (ws.HasChildren)
            {
                foreach (var child in ws.Children)
                {
                    AddToFlatList(flatList, child);
                }
            }
        }

        private void SaveSelectedWorkspaces(bool save)
        {
            foreach (var ws in CurrentOrganization.Workspaces)
            {
                SaveSelectedWorkspace(ws, save);
            }
        }

        private void SaveSelectedWorkspace(Workspace ws, bool save)
        {
            // True saves Selected into PreviousSelected and false restores it, for the whole
            // subtree.
            if (save)
            {
                ws.PreviousSelected = ws.Selected;
            }
            else
            {
                ws.Selected = ws.PreviousSelected;
            }
            if (ws.HasChildren)
            {
                foreach (var child in ws.Children)
                {
                    SaveSelectedWorkspace(child, save);
                }
            }
        }

        private void ClearSelectedWorkspace(Workspace ws)
        {
            ws.Selected = false;
            if (ws.HasChildren)
            {
                foreach (var child in ws.Children)
                {
                    ClearSelectedWorkspace(child);
                }
            }
        }

        public void ClearSelectedWorkspaces()
        {
            // Resets the placeholder and the whole tree and deletes the saved selection. The IDs
            // become empty, so CustomFilter then accepts every workspace. NoWorkSpace must already
            // exist, which ChangeCurrentOrganization ensures.
            NoWorkSpace.Selected = false;
            foreach (var ws in CurrentOrganization.Workspaces)
            {
                ClearSelectedWorkspace(ws);
            }
            SelectedWorkspaces.Clear();

            _workspaceService.DeleteSelected(CurrentOrganization);
            UpdateFlatList();
        }

        private void UpdateFlatList()
        {
            // Assigns a new list built from SelectedWorkspaces, so that list must be filled first.
            // The project view is not refreshed here; SetFilter does that.
            SelectedWorkspacesIds.Clear();
            SelectedWorkspacesIds = SelectedWorkspaces.Select(x => x.Id).ToList();
            NotifyOfPropertyChange("SelectedWorkspacesIds");
            NotifyOfPropertyChange("SelectedWorkspaces");
            NotifyOfPropertyChange("HasSelectedWorkspaces");
        }

        //Function that read, from a file, a list of workspaces thant have previously been saved so to save the user's preferences
        private void ReadWSList()
        {
            var list = _workspaceService.ReadSelected(CurrentOrganization);

            // A null saved list leaves the flags as they are, and SelectedWorkspaces stays as the
            // caller left it.
            if (list == null)
            {
                return;
            }

            foreach (var ws in CurrentOrganization.Workspaces)
            {
                ReadWSList(list, ws);
            }

            SelectedWorkspaces.Clear();
            foreach (var ws in CurrentOrganization.Workspaces)
            {
                AddToFlatList(SelectedWorkspaces, ws);
            }

            // NoWorkSpace is not in the tree at this point, so Guid.Empty in the saved list is
            // handled separately by selecting the placeholder and adding it to the flat list.
            NoWorkSpace.Selected = false;

            if (list.Contains(Guid.Empty))
            {
                NoWorkSpace.Selected = true;
                AddToFlatList(SelectedWorkspaces, NoWorkSpace);
            }
        }

        //Class that checks the read list of WorkSpaces for all workspaces and select the ones that need to be
        private void ReadWSList(List<Guid> list, Workspace ws)
        {
            // Only sets flags; nodes missing from the list keep their current Selected value.
            if (list.Contains(ws.Id))
            {
                ws.Selected = true;
            }
            if (ws.HasChildren)
            {
                foreach (var child in ws.Children)
                {
                    ReadWSList(list, child);
                }
            }
        }

        #region Filtre de projets
        public ICollectionView ProjectCollectionView
        {
            get
            {
                return GetCollectionFilter();
            }
        }

        ICollectionView GetCollectionFilter()
        {
            // Creates the view on first access.
            if (_projectCollectionView == null)
            {
                SetCollectionFilter();
            }
            return _projectCollectionView;
        }

        public void SetCollectionFilter()
        {
            // GetDefaultView returns the view WPF shares for this collection instance, so bindings
            // to Projects and to ProjectCollectionView see the same filter.
            _projectCollectionView = CollectionViewSource.GetDefaultView(Projects);
            _projectCollectionView.Filter = null;
            _projectCollectionView.Filter = (item => CustomFilter(item));
        }

        public void SetFilter()
        {
            // Runs CustomFilter again over every project. _projectCollectionView must first have
            // been created by SetCollectionFilter or ProjectCollectionView.
            _projectCollectionView.Refresh();
        }

        bool CustomFilter(object obj)
        {
            // A project is shown only when all three conditions hold.
            bool textCondition = false;
            bool workspacesCondition = false;
            bool closedCondition = true;

            string textToSearch = TextSearch;
            var p = (Project)obj;

            // Filter by text
            if (string.IsNullOrEmpty(textToSearch))
            {
                textCondition = true;
            }
            else
            {
                // Case-insensitive substring match on name, description, legacy ID or client
                // reference; Name and LegacyId must not be null. Example: "lab" matches the name
                // "Main Lab".
                textCondition =
                    p.Name.IndexOf(textToSearch, StringComparison.OrdinalIgnoreCase) >= 0
                    || (p.Description != null && p.Description.IndexOf(textToSearch, StringComparison.OrdinalIgnoreCase) >= 0)
                    || p.LegacyId.IndexOf(textToSearch, StringComparison.OrdinalIgnoreCase) >= 0
                    || (p.ClientReference != null && p.ClientReference.IndexOf(textToSearch, StringComparison.OrdinalIgnoreCase) >= 0);
            }

            // Filter by workspaces
            if (!SelectedWorkspacesIds.Any())
            {
                // With nothing selected, every project passes. Otherwise a project passes when its
                // workspace ID is selected, and a project with no workspace passes only when
                // Guid.Empty (the placeholder) is selected.
                workspacesCondition = true;
            }
            else if (p.WorkSpaceId is not null)
            {
                workspacesCondition = SelectedWorkspacesIds.Contains((Guid)p.WorkSpaceId);
            }
            else
            {
                workspacesCondition = SelectedWorkspacesIds.Contains(Guid.Empty);
            }

            // Filter by closed
            if (!WithClosed)
            {
                // While WithClosed is false, projects whose Status equals the service's closed
                // label are hidden.
                closedCondition = p.Status != _projectService.ClosedLabel();
            }

            return textCondition && workspacesCondition && closedCondition;
        }
        #endregion
    }
}
