using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Caliburn.Micro;
using Exception = System.Exception;
using Environment = System.Environment;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using BELNOVIK.Switch.Utils.Extensions;
using GongSolutions.Wpf.DragDrop;
using ZENVERO.BusinessLogic;
using ZENVERO.BusinessLogic.Exceptions;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.Utils;
using ZENVERO.CommonViews;
using ZENVERO.CommonViews.ViewModels;
using ZENVERO.CommonViews.ViewModels.Generic;
using ZENVERO.CommonViews.ViewModels.PlansAndFolders;
using ZENVERO.CommonViews.ViewModels.Palettes;
using ZENVERO.Models.Models;
using ZENVERO.Models.Models.Enums;
using ZENVERO.Languages;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Utils.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace ElneRio.ViewModels.Palettes
{
    public class BrowserPaletteViewModel : BrowserPaletteViewModelBase, IDropTarget
    {
        private readonly IContextService _contextService;

        private readonly IFolderService _folderService;

        private readonly IProjectService _projectService;

        private readonly ILoginService _loginService;

        private readonly IMultiLanguagesService _languagesService;

        private readonly ILayerService _layerService;

        private readonly IDrawingService _drawingService;

        private readonly IZoningService _zoningService;

        private readonly IPlanService _planService;

        private readonly IZoneService _zoneService;

        private readonly IPluginContextService _pluginContextService;

        private readonly IExternalReferenceService _externalReferenceService;

        private readonly ISectorService _sectorService;

        private readonly IMediaService _mediaService;

        private readonly IFC1Logger _fc1Logger;

        /// <summary>
        /// Host application version, read once when the view model is built; UpdateTheme compares
        /// it with _acad2020 to choose between two dark background pairs.
        /// </summary>
        private readonly Version _currentVersion = Application.Version;

        /// <summary>
        /// Version threshold for UpdateTheme: a host at or above it gets the first dark background
        /// pair, an older host gets the second.
        /// </summary>
        private readonly Version _acad2020 = new Version(23, 1, 0, 0);

        /// <summary>
        /// Each service is kept in a field of its own. The base constructor gets all of them except
        /// the drawing, zoning, zone, external reference and sector services. The window manager
        /// goes only to the base, and the dialogs here fetch IWindowManager from IoC instead.
        /// </summary>
        public BrowserPaletteViewModel(IWindowManager windowManager, IContextService contextService, IFolderService folderService, IPlanService planService, IProjectService projectService,
        ILoginService loginService, IMultiLanguagesService languagesService, IDrawingService drawingService, IPluginContextService pluginContextService, ILayerService layerService,
        IZoningService zoningService, IZoneService zoneService, IMediaService mediaService, IExternalReferenceService externalReferenceService, ISectorService sectorService, IFC1Logger fC1Logger) :
            base(windowManager, contextService, folderService, planService, projectService, loginService, languagesService, pluginContextService, layerService, mediaService, fC1Logger)
        {
            _contextService = contextService;
            this._folderService = folderService;
            this._planService = planService;
            this._projectService = projectService;
            this._loginService = loginService;
            this._languagesService = languagesService;
            this._drawingService = drawingService;
            this._pluginContextService = pluginContextService;
            this._layerService = layerService;
            this._zoningService = zoningService;
            this._zoneService = zoneService;
            this._mediaService = mediaService;
            this._externalReferenceService = externalReferenceService;
            this._sectorService = sectorService;
            _fc1Logger = fC1Logger;
        }

        /// <summary>
        /// Only the dark theme is styled here: the background pair depends on the host version, and
        /// the other dark colours are the same for both pairs. The light theme is left to the base
        /// class. Both paths then store IsDarkTheme and raise its change, so bindings on it re-read
        /// after the colours are set.
        /// </summary>
        public override void UpdateTheme(bool isDarkTheme)
        {
            if (isDarkTheme)
            {
                // System.Version ordering is used, so a host whose version equals _acad2020 takes
                // this branch.
                if (_currentVersion >= _acad2020)
                {
                    BackgroundTabColor = "#222933";
                    BackgroundColor = "#3b4453";
                }
                else
                {
                    BackgroundTabColor = "#383838";
                    BackgroundColor = "#FF5C5C5C";
                }
                BackButtonBackGround = "#3E4E64";
                TitleColor = "#FFFFFF";
                TextColor = "#FFFFFF";
                TextColorGray = "#848F9D";
                BorderColor = "#3C4454";
                BlueColor = "#4CABF2";
            }
            else
            {
                base.UpdateTheme(isDarkTheme);
            }

            IsDarkTheme = isDarkTheme;
            OnPropertyChanged("IsDarkTheme");
        }

        /// <summary>
        /// Closes every drawing tied to the project, then the cached viewer drawing. A blank
        /// drawing is created first, so a document is open while the project's drawings close. It
        /// is discarded at the end only when more than one document is still open, and it is kept
        /// when it would be the last one. With noMessage false an error is shown to the user; with
        /// noMessage true it is rethrown to the caller.
        /// </summary>
        public void CloseAllProjectDwg(Folder currentFolder, bool noMessage = false)
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/CloseAllProjectDwg", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                // Created before anything closes; its handle is kept for the discard at the end.
                Document documentToClose = _drawingService.CreateDwg(string.Empty, string.Empty);
                CloseAllDwg(currentFolder, noMessage);
                // Viewer.dwg in the plugin cache is the drawing that MoveInsideFolder and
                // OpenPreview load plans and zone previews into, so it is closed along with the
                // project's drawings.
                string viewerDwg = Path.Combine(_pluginContextService.GetCachePath(), "Viewer.dwg");
                _drawingService.CloseFileAndXRef(viewerDwg);

                // DocumentManager.Count includes the blank drawing, so a count of one means it is
                // the only document left, and it stays open.
                if (Application.DocumentManager.Count > 1)
                {
                    documentToClose.CloseAndDiscard();
                }
            }
            catch (System.Exception ex)
            {
                // noMessage decides who reports a failure: the user here, or the caller through
                // the rethrow.
                if (!noMessage)
                {
                    ExceptionManager.HandleException(ex, true);
                }
                else
                {
                    throw;
                }
            }      

            _fc1Logger.End();
        }

        /// <summary>
        /// Walks the folder tree depth first, closing each plan's downloaded drawing and each
        /// subfolder's zoning drawing together with their external references. A subfolder's
        /// drawing is closed only when its zoning has a drawing file and the folder has a name, but
        /// its children are visited either way. The walk iterates a copy of Locations, so the
        /// collection can change while files close without breaking the loop.
        /// </summary>
        private void CloseAllDwg(Folder currentFolder, bool noMessage = false)
        {
            foreach (Localisation location in currentFolder.Locations.ToArray())
            {
                if (location is Plan plan)
                {
                    // When the plan has no MediaResource, the path passed on is null.
                    string planDwg = plan.MediaResource?.DownloadedPath;
                    _drawingService.CloseFileAndXRef(planDwg);
                }

                if (location is Folder subFolder)
                {
                    if (subFolder.Zoning?.DrawingFile != null && subFolder.Name != null)
                    {
                        string folderDwg = subFolder.Zoning?.DrawingFile.FullName;
                        _drawingService.CloseFileAndXRef(folderDwg);
                    }

                    CloseAllDwg(subFolder);
                }
            }
        }

        /// <summary>
        /// Has the callback shape that ExecuteInApplicationContext requires. userData is ignored,
        /// and the whole tree from the project root is closed with error messages shown.
        /// </summary>
        private void CloseAllInSession(object userData)
        {
            CloseAllProjectDwg(CurrentProject.Root);
        }

        /// <summary>
        /// Lets the user leave the current project for another. With a project loaded, a busy
        /// editor stops the switch, and a Yes/No/Cancel prompt decides: Cancel stops, Yes closes
        /// all project drawings first, and No keeps them open and goes on. The project manager
        /// dialog is then shown with its DialogResult cleared beforehand.
        /// </summary>
        public override void SwitchProject()
        {
            _fc1Logger.Begin("SwitchProject", CurrentProject?.Organization?.Id, CurrentProject?.Id, _loginService.CurrentUser.FcUserId);
            if (IsCurrentProjectNotEmpty)
            {
                _fc1Logger.Information(FC1LoggerForWhat.Error, "Ask closing files");
                if (IsCommandInProgress())
                {
                    return;
                }

                string content = _languagesService.GetString("project.Close.Message");
                string title = _languagesService.GetString("project.empty_space.title_modal");
                MessageBoxResult result = MessageBox.Show(content, title, MessageBoxButton.YesNoCancel);
                switch (result)
                {
                    case MessageBoxResult.Cancel:
                        return;
                    case MessageBoxResult.Yes:
                        {
                            _fc1Logger.Information(FC1LoggerForWhat.Error, "Try closing files");
                            // The close is run through ExecuteInApplicationContext, so it takes
                            // place in the application context rather than inside a document's
                            // command.
                            Application.DocumentManager.ExecuteInApplicationContext(CloseAllInSession, null);
                        }
                        break;
                }
            }

            try
            {
                _fc1Logger.Information(FC1LoggerForWhat.Error, "Ask project choice");
                ProjectManagerViewModel projectManagerViewModel = IoC.Get<ProjectManagerViewModel>();
                projectManagerViewModel.DialogResult = null;
                IoC.Get<IWindowManager>().ShowDialogAsync(projectManagerViewModel);
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }

            _fc1Logger.End();
        }

        /// <summary>
        /// Renames folders, zones and plans in one batch from the batch rename dialog. Entries are
        /// processed in list order, and a folder entry sets the folder whose zoning the following
        /// zone entries are looked up in. With [F1, Z1, F2 not found, Z2, F3, Z3], Z1 is searched
        /// in F1's zoning, Z2 is skipped, and Z3 is searched in F3's. A zone entry whose id isn't a
        /// zone there is tried as a plan anywhere in the project, and the palette then goes back to
        /// the root.
        /// </summary>
        public override void BatchRename()
        {
            // Refresh current project data
            _projectService.UpdateProjectLocations(CurrentProject);

            // InitData receives Project.Instance after UpdateProjectLocations has refreshed the
            // project's locations just above.
            BatchRenameViewModel batchRenameViewModel = IoC.Get<BatchRenameViewModel>();
            batchRenameViewModel.InitData(Project.Instance);

            batchRenameViewModel.DialogResult = null;
            IoC.Get<IWindowManager>().ShowDialogAsync(batchRenameViewModel);

            // A DialogResult of null counts as cancelled, the same as false.
            if (!batchRenameViewModel.DialogResult.GetValueOrDefault())
            {
                return;
            }

            List<BatchRenameInfo> renameList = batchRenameViewModel.ListRename;

            // A confirmed dialog with no list also ends the batch, with no change and no
            // navigation.
            if (renameList == null)
            {
                return;
            }

            // Carries the last folder entry's folder across loop passes; the zone entries after it
            // rely on it.
            Folder folder = null;

            // Used to found if a zone is inside the parent folder or need to search in all project
            bool parentFolderFound = true;

            foreach (BatchRenameInfo renameInfo in renameList)
            {
                // Each lookup below parses Id with Guid.Parse, which throws FormatException for
                // text that isn't a GUID. This method has no handler of its own, so that exception
                // reaches the caller.
                string id = renameInfo.Id;

                // Try rename
                if (!string.IsNullOrEmpty(renameInfo.FolderName) && !string.IsNullOrEmpty(renameInfo.FolderNewName))
                {
                    folder = _folderService.GetFolderById(CurrentProject.Root, Guid.Parse(id));

                    // A folder entry that doesn't resolve makes the zone entries after it be
                    // skipped, until a later folder entry resolves.
                    parentFolderFound = folder != null;
                    if (folder == null)
                    {
                        continue;
                    }

                    // With an unchanged name, the folder still becomes the lookup folder for the
                    // zone entries that follow.
                    if (renameInfo.FolderName != renameInfo.FolderNewName)
                    {
                        // First load zoning file if not already loaded
                        if (folder.Zoning?.DrawingFile == null)
                        {
                            // Loading the zoning first gives UpdateZoningFilePath a zoning to act
                            // on once the folder has its new name.
                            folder.Zoning = _zoningService.LoadWithoutOpen(CurrentProject, folder);
                        }

                        // The in-memory rename comes first, so RenameFolderSave sends the new
                        // name.
                        _folderService.Rename(folder, renameInfo.FolderNewName);

                        // Update locally & remotly
                        _folderService.RenameFolderSave(CurrentProject, folder, _loginService.CurrentUser.AccessToken);

                        if (folder.Zoning != null)
                        {
                            // Runs after the save, so the zoning file path is updated for the
                            // folder's new name.
                            _zoningService.UpdateZoningFilePath(CurrentProject, folder);
                        }
                    }
                }
                else
                {
                    // A zone entry needs both names set and different, and the last folder entry
                    // must have resolved. Before any folder entry, parentFolderFound is true and
                    // folder is null, so the id is tried as a plan only.
                    if (parentFolderFound && !string.IsNullOrEmpty(renameInfo.ZoneName) && !string.IsNullOrEmpty(renameInfo.ZoneNewName) && renameInfo.ZoneName != renameInfo.ZoneNewName)
                    {
                        Zone zone = null;
                        // The zone is searched only in the zoning of the folder from the last
                        // folder entry.
                        if (folder?.Zoning != null)
                        {
                            // Search zone on parent folder
                            zone = _zoningService.GetZoneFromId(folder.Zoning, Guid.Parse(id));
                        }

                        // An id that is neither a zone there nor a plan of the project is passed
                        // over with no message.
                        if (zone == null)
                        {
                            // Maybe it's a plan
                            Plan plan = _planService.GetPlanFromId(CurrentProject.Root, Guid.Parse(id));
                            if (plan != null)
                            {
                                _planService.Rename(plan, renameInfo.ZoneNewName);
                                // Update locally & remotly
                                _planService.RenamePlanSave(CurrentProject, plan, _loginService.CurrentUser.AccessToken);
                            }
                        }
                        else
                        {
                            // The zone is renamed inside folder.Zoning; after a publish, its plans
                            // and folder follow through RenamePlansFromZone.
                            _zoningService.RenameZone(folder.Zoning, zone, renameInfo.ZoneNewName);
                            // Need rename plans
                            if (folder.Zoning.PublishDone)
                            {
                                RenamePlansFromZone(zone, folder.Zoning);
                            }

                            // The active drawing is saved once for each renamed zone, inside the
                            // loop.
                            EditorUtils.QuickSave();
                        }
                    }
                }
            }

            // Passing false skips the busy-editor check on the way back to the root.
            MoveInsideFolder(CurrentProject.Root, false);
        }

        /// <summary>
        /// Renames the first selected location of CurrentFolder after asking for the new name.
        /// Every branch ends the loop with break or return, so at most one location is renamed per
        /// call, and cancelling the prompt renames nothing. A folder's rename is mirrored on the
        /// zone of CurrentFolder's zoning linked to that folder, and a plan's rename on the zone
        /// with the plan's id. A zone is renamed through its real copy, which GetZoneFromClone
        /// finds; after a publish, the zone's plans and folder follow through RenamePlansFromZone.
        /// </summary>
        public override void RenameLocalisation()
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/RenameLocalisation", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                if (IsCommandInProgress())
                {
                    return;
                }

                // RefreshZoningDisplay rebuilds CurrentFolder.Locations, the collection enumerated
                // here, and each branch leaves the loop right after calling it.
                foreach (Localisation location in CurrentFolder.Locations)
                {
                    if (!location.Selected)
                    {
                        continue;
                    }

                    GetTextViewModel getTextViewModel = IoC.Get<GetTextViewModel>();
                    getTextViewModel.Title = _languagesService.GetString("plans.modal.title_rename");
                    getTextViewModel.NewText = location.Name;
                    IoC.Get<IWindowManager>().ShowDialogAsync(getTextViewModel);

                    // Both null and false stop the loop.
                    if (getTextViewModel.DialogResult == null || !getTextViewModel.DialogResult.GetValueOrDefault())
                    {
                        break;
                    }

                    string newName = getTextViewModel.NewText;

                    if (location is Folder folder)
                    {
                        // First load zoning file if not already loaded
                        if (folder.Zoning?.DrawingFile == null)
                        {
                            // The zoning is loaded without opening its drawing, so
                            // UpdateZoningFilePath below has a zoning to act on.
                            folder.Zoning = _zoningService.LoadWithoutOpen(CurrentProject, folder);
                        }

                        _folderService.Rename(folder, newName);

                        // Update locally & remotly
                        _folderService.RenameFolderSave(CurrentProject, folder, _loginService.CurrentUser.AccessToken);

                        if (folder.Zoning != null)
                        {
                            _zoningService.UpdateZoningFilePath(CurrentProject, folder);
                        }


                        // Rename zone
                        if (CurrentFolder.Zoning == null)
                        {
                            // Without a zoning in CurrentFolder there is no zone to keep in step.
                            // In that case the loop ends without refreshing the display or saving
                            // the drawing.
                            break;
                        }

                        // The zone matched is the one whose folder id is this folder's id, so the
                        // old name plays no part in the lookup.
                        Zone zone = _zoningService.GetZoneByFolderId(CurrentFolder.Zoning, folder.Id);

                        if (zone != null)
                        {
                            _zoningService.RenameZone(CurrentFolder.Zoning, zone, newName);
                            if (CurrentFolder.Zoning.PublishDone)
                            {
                                RenamePlansFromZone(zone, CurrentFolder.Zoning);
                            }
                        }

                        RefreshZoningDisplay();
                        EditorUtils.QuickSave();
                        break;
                    }

                    if (location is Plan plan)
                    {
                        _planService.Rename(plan, newName);

                        // Update locally & remotly
                        _planService.RenamePlanSave(CurrentProject, plan, _loginService.CurrentUser.AccessToken);
                        Zone zone = null;
                        // Falls back to the parent's zoning when CurrentFolder has none; only a
                        // published zoning is searched.
                        Zoning zoning = CurrentFolder.Zoning;
                        if (zoning == null && CurrentFolder.Parent != null)
                        {
                            zoning = CurrentFolder.Parent.Zoning;
                        }
                        if (zoning != null && zoning.PublishDone)
                        {
                            // A plan made from a zone carries the zone's id, as
                            // RenamePlansFromZone also relies on, which is what GetZoneFromId
                            // matches here.
                            zone = _zoningService.GetZoneFromId(zoning, plan.Id);
                            if (zone != null)
                            {
                                // The plan name can carry a layer part, which
                                // ExtractNameFromPlanName strips using the zoning. The zone
                                // therefore gets the bare name, and RenamePlansFromZone rebuilds
                                // the plan names from it.
                                string newNameWithoutLayer = _zoningService.ExtractNameFromPlanName(newName, zoning);
                                _zoningService.RenameZone(zoning, zone, newNameWithoutLayer);
                                if (zoning.PublishDone)
                                {
                                    RenamePlansFromZone(zone, zoning);
                                }
                            }
                        }

                        RefreshZoningDisplay();
                        EditorUtils.QuickSave();
                        break;
                    }

                    // Rename zone
                    if (location is not Zone z)
                    {
                        // Any other kind of location stops the loop unchanged.
                        break;
                    }
                    
                    // Locations holds clones made by RefreshZoningDisplay. The rename must reach
                    // the zone held by the zoning, which GetZoneFromClone returns.
                    Zone cloneZone = _zoningService.GetZoneFromClone(CurrentFolder.Zoning, z);

                    if (cloneZone == null)
                    {
                        // A clone with no counterpart in the zoning ends the method here, with no
                        // refresh and no save.
                        return;
                    }

                    _zoningService.RenameZone(CurrentFolder.Zoning, cloneZone, newName);

                    if (CurrentFolder.Zoning.PublishDone)
                    {
                        RenamePlansFromZone(cloneZone, CurrentFolder.Zoning);
                    }

                    RefreshZoningDisplay();
                    EditorUtils.QuickSave();
                    break;
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }

            _fc1Logger.End();
        }

        /// <summary>
        /// Brings the plans and folder produced from a zone in line with the zone's current name.
        /// The plan carrying the zone's own id takes the zone name, and it is saved only when that
        /// name changed. When the zoning is published, has secondary layers, and the zone's
        /// FolderId names an existing folder, that plan instead takes a name ComputePlanName builds
        /// from the master layer. With secondary layers, each layer's plan is also renamed, and the
        /// zone's folder takes the zone's name. For a zone with layers L1 and L2 and folder F, that
        /// means up to three plans and F.
        /// </summary>
        private void RenamePlansFromZone(Zone zone, Zoning zoning)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Error, $"BrowserPaletteViewModel/RenamePlansFromZone {zone.Name} {zone.Id}");
            string zoneName = zone.Name;

            Plan plan = _planService.GetPlanFromId(CurrentProject.Root, zone.Id);

            if (plan != null)
            {
                string planName = zone.Name;
                Guid? guid = zone.FolderId;
                // FolderId must point at a folder still in the project; otherwise the plan keeps
                // the bare zone name.
                if (zoning.PublishDone && zoning.SecondaryLayers.Any() && guid.HasValue && _folderService.GetFolderById(CurrentProject.Root, guid.Value) != null)
                {
                    // Recompute name of plan
                    planName = _zoningService.ComputePlanName(zoning.MasterLayer, zone, zoning.SecondaryLayers.Any());
                }

                // An equal name is left alone, with no save call.
                if (plan.Name != planName)
                {
                    _planService.Rename(plan, planName);

                    // Update locally & remotly
                    _planService.RenamePlanSave(CurrentProject, plan, _loginService.CurrentUser.AccessToken);
                }
            }

            // Without secondary layers, only the zone's own plan is touched, and its folder keeps
            // its name.
            if (zoning.SecondaryLayers.Any())
            {
                // Rename folder too
                // Recompute name of plan (layer + zone)
                foreach (SecondaryLayer layer in zoning.SecondaryLayers)
                {
                    // Each secondary layer has its own plan per zone, whose id
                    // ComputePlanIdFromLayer derives from the layer and the zone.
                    Guid planId = _zoningService.ComputePlanIdFromLayer(layer, zone);

                    Plan plan2 = _planService.GetPlanFromId(CurrentProject.Root, planId);
                    if (plan2 != null)
                    {
                        // Recompute name of plan
                        string planName = _zoningService.ComputePlanName(layer, zone, zoning.SecondaryLayers.Any());
                        // These plans are renamed and saved even when the computed name equals the
                        // current one.
                        _planService.Rename(plan2, planName);
                        // Update locally & remotly
                        _planService.RenamePlanSave(CurrentProject, plan2, _loginService.CurrentUser.AccessToken);
                    }
                }

                Guid? fId = zone.FolderId;
                if (fId.HasValue)
                {
                    // A FolderId that no longer resolves is skipped.
                    Folder folder = _folderService.GetFolderById(CurrentProject.Root, fId.Value);
                    if (folder != null)
                    {
                        _folderService.Rename(folder, zoneName);

                        // Update locally & remotly
                        _folderService.RenameFolderSave(CurrentProject, folder, _loginService.CurrentUser.AccessToken);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false, showing nothing, when the editor is idle. When a command is running it
        /// shows an error dialog and returns true, and each caller here then returns early.
        /// </summary>
        private bool IsCommandInProgress()
        {
            if (!_drawingService.IsCommandInProgress())
            {
                return false;
            }

            ErrorViewModel errorViewModel = IoC.Get<ErrorViewModel>();
            errorViewModel.Title = _languagesService.GetString("global.error.command_in_progress.title");
            errorViewModel.Error = _languagesService.GetString("global.error.command_in_progress.title");
            errorViewModel.Init(true);
            errorViewModel.Description = _languagesService.GetString("global.error.command_in_progress.description");
            IoC.Get<IWindowManager>().ShowDialogAsync(errorViewModel);
            return true;
        }

        /// <summary>
        /// Deletes the selected folders, plans and zones of CurrentFolder after one confirmation.
        /// Folders with followed items or observations, and plans with forms or observations, ask
        /// again, and a refusal skips only that location. Deleting a plan can leave zones in some
        /// zoning that the plan was made from. Those zones are gathered, and a second confirmation
        /// invalidates them in their zonings. Each zoning drawing touched is listed in
        /// lstEraseHatchFile and saved at the end.
        /// </summary>
        public override void DeleteLocalisation()
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/DeleteLocalisation", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                if (IsCommandInProgress())
                {
                    return;
                }

                DeleteViewModel viewModel = IoC.Get<DeleteViewModel>();
                viewModel.Title = _languagesService.GetString("plans.modal.delete_localisation.title");
                viewModel.Message = _languagesService.GetString("plans.modal.delete_localisation.description");
                IoC.Get<IWindowManager>().ShowDialogAsync(viewModel);
                if (viewModel.DialogResult.GetValueOrDefault())
                {
                    // Zones linked to deleted plans, each paired with the folder whose zoning
                    // holds it.
                    List<(Folder folder, Zone zone)> lst = new List<(Folder folder, Zone zone)>();
                    // Paths of zoning drawings to save at the end; an empty entry makes the save
                    // loop write the active drawing instead.
                    List<string> lstEraseHatchFile = new List<string>();

                    // CurrentFolder is set back to this folder after the zonings below have been
                    // opened.
                    Folder folderToRemoveLocation = CurrentFolder;
                    // The selection is copied, because the removals below change
                    // CurrentFolder.Locations.
                    foreach (Localisation localisation in CurrentFolder.Locations.Where(l => l.Selected).ToArray())
                    {
                        // if it's a Folder
                        if (localisation is Folder folder)
                        {
                            // Issues count as nbFollowed plus nbObs; any total above zero asks for
                            // a second confirmation.
                            var computeNumberOfIssues = _folderService.ComputeNumberOfIssues(folder);
                            if (computeNumberOfIssues.nbFollowed + computeNumberOfIssues.nbObs > 0)
                            {
                                AvertViewModel avertViewModel = IoC.Get<AvertViewModel>();
                                avertViewModel.Title = _languagesService.GetString("plans.modal.delete_folder_with_items.modal_title");
                                avertViewModel.Message = _languagesService.GetString("plans.modal.delete_folder_with_items.title");
                                avertViewModel.Description = _languagesService.GetString("plans.modal.delete_folder_with_items.description");
                                IoC.Get<IWindowManager>().ShowDialogAsync(avertViewModel);

                                if (!avertViewModel.DialogResult.GetValueOrDefault())
                                {
                                    continue;
                                }
                            }

                            // The server delete comes before the local clean-up.
                            _folderService.DeleteFolderSave(CurrentProject.Id, folder, _loginService.CurrentUser.AccessToken);

                            // The zoning is loaded so that DeleteLayerFiles knows which layer
                            // drawings belong to the folder.
                            if (folder.Zoning?.DrawingFile == null)
                            {
                                folder.Zoning = _zoningService.LoadWithoutOpen(CurrentProject, folder);
                            }

                            DeleteLayerFiles(folder);

                            if (folder.Zoning != null && folder.Zoning.DrawingFile != null)
                            {
                                _drawingService.DeleteDrawing(folder.Zoning.DrawingFile.FullName);
                                // After its drawing is deleted, the folder holds no zoning.
                                folder.Zoning = null;
                            }

                            _folderService.Remove(folderToRemoveLocation, folder);
                        }
                        else if (localisation is Plan plan)
                        {
                            // Forms plus observations above zero asks before the plan goes.
                            if (plan.NumberOfForms + plan.NumberOfObservations > 0)
                            {
                                AvertViewModel avertViewModel = IoC.Get<AvertViewModel>();
                                avertViewModel.Title = _languagesService.GetString("plans.modal.delete_plan_with_items.modal_title");
                                avertViewModel.Message = _languagesService.GetString("plans.modal.delete_plan_with_items.title");
                                avertViewModel.Description =
                                    _languagesService.GetString("plans.modal.delete_plan_with_items.description");
                                IoC.Get<IWindowManager>().ShowDialogAsync(avertViewModel);

                                if (!avertViewModel.DialogResult.GetValueOrDefault())
                                {
                                    continue;
                                }
                            }

                            //save zone for delete hatch
                            bool foundZone = false;
                            // Zones in CurrentFolder with the plan's id are the ones the plan was
                            // made from. A zone that is itself selected is deleted by its own
                            // branch, so it isn't queued, though it still counts as found.
                            foreach (Localisation localisationInFolder in CurrentFolder.Locations.ToArray())
                            {
                                if (localisationInFolder is Zone zone && zone.Id == plan.Id)
                                {
                                    foundZone = true;
                                    if (zone.Selected)
                                    {
                                        continue;
                                    }

                                    lst.Add((CurrentFolder, zone));
                                }
                            }

                            // When no such zone is in CurrentFolder, the whole project is searched
                            // through GetZoneFromFolder, and only the first match is kept.
                            if (!foundZone)
                            {
                                (Folder zoneFolder, Zone zone) =
                                    GetZoneFromFolder(plan.Id, CurrentProject.Root);
                                if (zone != null)
                                {
                                    lst.Add((zoneFolder, zone));
                                }
                            }

                            //delete plan
                            _planService.RemoveAll(CurrentProject, plan);
                        }
                        else if (localisation is Zone zone)
                        {
                            // Zone entries in Locations are clones; DeleteZone needs the zoning's
                            // own zone.
                            Zone deleteZone = _zoningService.GetZoneFromClone(CurrentFolder.Zoning, zone);
                            if (deleteZone != null)
                            {
                                _zoningService.DeleteZone(CurrentFolder.Zoning, deleteZone);
                                // The current folder's zoning drawing is saved in the save loop
                                // below, by its path, as other zonings may be opened before it.
                                lstEraseHatchFile.Add(CurrentFolder.Zoning.DrawingFile.FullName);
                            }
                        }
                    }

                    // Plan deletions left zones behind, and a second dialog asks whether to
                    // invalidate them.
                    if (lst.Any())
                    {
                        DeleteViewModel deleteViewModel = IoC.Get<DeleteViewModel>();
                        deleteViewModel.Title = _languagesService.GetString("plans.modal.delete_planfromzone.title");
                        deleteViewModel.Message = _languagesService.GetString("plans.modal.delete_planfromzone.description");
                        IoC.Get<IWindowManager>().ShowDialogAsync(deleteViewModel);
                        if (deleteViewModel.DialogResult.GetValueOrDefault())
                        {
                            foreach ((Folder folder, Zone zone) l in lst)
                            {
                                Folder folderZones = l.folder;
                                Zone zoneZones = l.zone;
                                // Right after OpenZoning, the active document's file name is read
                                // as the drawing to save for this zoning.
                                _zoningService.OpenZoning(CurrentProject, folderZones);
                                if (folderZones.Zoning != null)
                                {
                                    string openedFile = Application.DocumentManager.MdiActiveDocument.Database.Filename;
                                    // A drawing is listed once, however many of its zones are
                                    // invalidated.
                                    if (!lstEraseHatchFile.Contains(openedFile))
                                    {
                                        lstEraseHatchFile.Add(openedFile);
                                    }

                                    Zone zoneZoning = _zoningService.GetZoneFromId(folderZones.Zoning, zoneZones.Id);
                                    if (zoneZoning != null)
                                    {
                                        _zoningService.InvalidateZone(folderZones.Zoning, zoneZoning);
                                    }
                                }
                            }
                        }
                    }

                    CurrentFolder = folderToRemoveLocation;
                    RefreshZoningDisplay();
                    OnPropertyChanged("CurrentFolder");
                    TestAllChecked();
                    //erase hatch file
                    if (lstEraseHatchFile.Any())
                    {
                        // The display is refreshed a second time before the saves.
                        RefreshZoningDisplay();
                        foreach (string file in lstEraseHatchFile)
                        {
                            //Refresh Plan
                            if (string.IsNullOrEmpty(file))
                            {
                                // An empty path saves whatever drawing is active.
                                EditorUtils.QuickSave();
                            }
                            else
                            {
                                // OpenDwg returns the drawing's document, which QuickSave then
                                // writes.
                                EditorUtils.QuickSave(_drawingService.OpenDwg(file, false));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }

            _fc1Logger.End();
        }

        /// <summary>
        /// Deletes the folder the palette is in, then moves to its parent. A busy editor or a
        /// refusal at the first prompt stops it, and a folder with followed items or observations
        /// asks a second time. The folder leaves its parent in memory before the server delete. Its
        /// layer drawings and zoning drawing are removed only when CurrentFolder.Zoning is already
        /// set.
        /// </summary>
        protected override void DeleteCurrentFolder()
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/DeleteCurrentFolder", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                if (IsCommandInProgress())
                {
                    return;
                }

                DeleteViewModel viewModel = IoC.Get<DeleteViewModel>();
                viewModel.Title = _languagesService.GetString("plans.modal.delete_localisation.title");
                viewModel.Message = _languagesService.GetString("plans.modal.delete_localisation.description");
                IoC.Get<IWindowManager>().ShowDialogAsync(viewModel);
                if (!viewModel.DialogResult.GetValueOrDefault())
                {
                    return;
                }

                var computeNumberOfIssues = _folderService.ComputeNumberOfIssues(CurrentFolder);
                if (computeNumberOfIssues.nbFollowed + computeNumberOfIssues.nbObs > 0)
                {
                    AvertViewModel avertViewModel = IoC.Get<AvertViewModel>();
                    avertViewModel.Title = _languagesService.GetString("plans.modal.delete_folder_with_items.modal_title");
                    avertViewModel.Message = _languagesService.GetString("plans.modal.delete_folder_with_items.title");
                    avertViewModel.Description = _languagesService.GetString("plans.modal.delete_folder_with_items.description");
                    IoC.Get<IWindowManager>().ShowDialogAsync(avertViewModel);

                    if (!avertViewModel.DialogResult.GetValueOrDefault())
                    {
                        return;
                    }
                }

                // Captured before the removal, because both the in-memory removal and the final
                // navigation need it.
                Folder parentFolder = CurrentFolder.Parent;
                _folderService.Remove(parentFolder, CurrentFolder);

                _folderService.DeleteFolderSave(CurrentProject.Id, CurrentFolder, _loginService.CurrentUser.AccessToken);

                DeleteLayerFiles(CurrentFolder);

                // Verify the opened file is not drawing file and or a xref
                if (CurrentFolder.Zoning != null && CurrentFolder.Zoning.DrawingFile != null)
                {
                    _drawingService.DeleteDrawing(CurrentFolder.Zoning.DrawingFile.FullName);
                }

                // MoveInsideFolder also opens the parent's zoning and refreshes the palette.
                MoveInsideFolder(parentFolder);
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }

            _fc1Logger.End();
        }

        /// <summary>
        /// Searches a folder and then its subfolders, depth first, for the zone with zoneId. It
        /// returns the zone with the folder whose zoning holds it, or (null, null) when there is
        /// none. Each folder's zoning is loaded afresh through LoadWithoutOpen, whether or not one
        /// is already loaded. For Root &gt; A &gt; B with the zone in B's zoning, Root and A are
        /// checked first, and then B returns (B, zone).
        /// </summary>
        protected override (Folder, Zone) GetZoneFromFolder(Guid zoneId, Folder folder)
        {
            // Folder in edit ?
            Zoning zoning = _zoningService.LoadWithoutOpen(CurrentProject, folder);
            if (zoning != null && zoning.Zones.Any())
            {
                // First search on the folder
                foreach (Zone z in zoning.Zones)
                {
                    if (z.Id == zoneId)
                    {
                        return (folder, z);
                    }
                }
            }

            foreach (Localisation location in folder.Locations)
            {
                if (location is Folder subFolder)
                {
                    (Folder zoneFolder, Zone zone) = GetZoneFromFolder(zoneId, subFolder);
                    if (zone != null)
                    {
                        return (zoneFolder, zone);
                    }
                }
            }

            return (null, null);
        }

        /// <summary>
        /// Compares the folder's zoning with the project data and repairs the zoning when the user
        /// agrees. It returns true when nothing changed, when the repair is declined, and after a
        /// repair. It returns false only when the first warning says the folder was removed, and
        /// MoveInsideFolder answers that by dropping the folder. .Result blocks until
        /// GetZonesModified finishes.
        /// </summary>
        protected override bool VerifyZoningInfos(Folder folder, Folder mainFolder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Error, "Verify zoning folder");
            List<RefreshFolderWarning> listResult = _projectService.GetZonesModified(CurrentProject, folder, false, false).Result;

            if (!listResult.Any())
            {
                return true;
            }

            // Only the first warning is checked for FolderRemoved.
            if (listResult.FirstOrDefault().Reason == RefreshFolderWarningReason.FolderRemoved)
            {
                return false;
            }

            // VerifyZoningInfosDisplayErrors shows the warnings. A false answer from it leaves the
            // zoning unrepaired but still returns true.
            if (!VerifyZoningInfosDisplayErrors(listResult))
            {
                return true;
            }

            // Need repair
            foreach (RefreshFolderWarning warning in listResult)
            {
                Zone zone = _zoningService.GetZoneFromId(folder.Zoning, warning.ZoneId);
                if (zone != null)
                {
                    if (warning.Reason == RefreshFolderWarningReason.LayerRemoved)
                    {
                        _zoningService.InvalidateZone(folder.Zoning, zone);
                    }

                    // Name have been modified on plans data, sync it on zones
                    if (warning.Reason == RefreshFolderWarningReason.LayerRenamed)
                    {
                        // The new name comes from plan data; ExtractNameFromPlanName strips the
                        // layer part before the name goes on the zone, and then the zone's plans
                        // are renamed from it.
                        string zoneName = _zoningService.ExtractNameFromPlanName(warning.NewName, folder.Zoning);
                        _zoningService.RenameZone(folder.Zoning, zone, zoneName);
                        RenamePlansFromZone(zone, folder.Zoning);
                    }
                }
            }

            // Save project to avoid double verification on next project start
            EditorUtils.QuickSave();

            return true;
        }

        /// <summary>
        /// Open a preview
        /// only use for zone
        /// </summary>
        /// <param name="localisation"></param>
        public override void OpenPreview(Localisation localisation)
        {
            // Only a Zone shows anything: its PreviewFilePath is loaded into Viewer.dwg in the
            // plugin cache, the same viewer drawing MoveInsideFolder uses for plans.
            _fc1Logger.Begin("BrowserPaletteViewModel/OpenPreview", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            _fc1Logger.Information(FC1LoggerForWhat.Error, $"BrowserPaletteViewModel/ OpenPreview for {localisation.Id}");
            if (IsCommandInProgress())
            {
                return;
            }

            if (localisation is Zone zone)
            {
                string dwgPath = Path.Combine(_pluginContextService.GetCachePath(), "Viewer.dwg");
                _drawingService.DwgInViewer(dwgPath, zone.PreviewFilePath);
            }

            _fc1Logger.End();
        }

        /// <summary>
        /// Navigates to a location. A folder becomes CurrentFolder with its zoning opened, a plan
        /// is shown in the viewer drawing or opened in the browser, and a zone is zoomed to. Being
        /// async void, it returns to its caller at the first await, while a plan's media may still
        /// be downloading, and its exceptions reach only the catch here. A null location means the
        /// project root.
        /// </summary>
        public override async void MoveInsideFolder(Localisation localisation, bool checkCommandInProgress = true)
        {
            _fc1Logger.Begin("MoveInsideFolder", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                // Zones never go through the busy-editor check, and checkCommandInProgress false
                // skips it for folders and plans too.
                if (checkCommandInProgress && localisation is not Zone && IsCommandInProgress())
                {
                    return;
                }

                SwitchToSearchMode(false);

                localisation ??= CurrentProject.Root;

                if (localisation is Folder folder)
                {
                    _fc1Logger.Information(FC1LoggerForWhat.Error, $"Goto folder {folder.Name} / {folder.Id}");

                    CurrentFolder = folder;
                    // OpenZoning is called even for folders without a zoning; xrefs load only when
                    // a zoning is set afterwards.
                    _zoningService.OpenZoning(CurrentProject, CurrentFolder);
                    if (folder.Zoning != null)
                    {
                        _drawingService.LoadXRefs(CurrentFolder);
                    }

                    RefreshZoningDisplay();
                    OnPropertyChanged("CurrentFolder");

                    if (folder.Zoning != null)
                    {
                        // VerifyZoningInfos returns false when its first warning is FolderRemoved.
                        // The folder is then dropped from its parent, and the palette moves up.
                        if (!VerifyZoningInfos(folder, CurrentProject.Root))
                        {
                            // remove folder with error
                            VerifyZoningInfosDisplayNoFolder(folder.Name);

                            Folder parentFolder = folder.Parent;
                            // A missing parent, or one with the root's id, is replaced by
                            // CurrentProject.Root itself, so the removal acts on the root object
                            // the project holds.
                            if (parentFolder == null || parentFolder.Id == CurrentProject.Root.Id)
                            {
                                parentFolder = CurrentProject.Root;
                            }

                            _folderService.Remove(parentFolder, folder);

                            CurrentFolder = parentFolder;
                        }

                        RefreshCurrentFolder();
                        RefreshZoningDisplay();
                        OnPropertyChanged("CurrentFolder");
                        // Entering a zoning folder shows every zone and sector hatch.
                        ShowAllHatches();
                    }
                    else
                    {
                        // A folder without a zoning refreshes the project's locations instead and
                        // raises the zoning and hatch flags, so bindings on them re-read.
                        _projectService.UpdateProjectLocations(CurrentProject);

                        OnPropertyChanged("IsCurrentAFolderZoning");

                        OnPropertyChanged("HasHatches");
                        OnPropertyChanged("IsCurrentAFolderZoningWithHatches");
                        OnPropertyChanged("IsCurrentAFolderZoningWithoutHatches");
                    }
                }
                else if (localisation is Plan plan)
                {
                    // Plans of type bim, matched in any letter case, open in the browser; all
                    // other plans show in the viewer drawing.
                    if (!plan.PlanType.Equals("bim", StringComparison.InvariantCultureIgnoreCase))
                    {
                        _fc1Logger.Information(FC1LoggerForWhat.Error, $"Goto plan {plan.Name} / {plan.Id}");
                        CurrentPlan = plan;

                        string dwgPath = Path.Combine(_pluginContextService.GetCachePath(), "Viewer.dwg");

                        if (CurrentPlan.MediaResource != null)
                        {
                            // Refresh plan
                            Waiting = true;
                            NotifyOfPropertyChange("Waiting");
                            try
                            {
                                // The plan is fetched again from the server, so a media resource
                                // replaced since the tree was loaded is picked up.
                                Plan refreshPlanFromProject = _planService.GetPlan(CurrentProject, plan.Id, _loginService.CurrentUser.AccessToken);

                                // Mediaresource is out of date ?
                                if (refreshPlanFromProject != null && plan.MediaResource.Id != refreshPlanFromProject.MediaResource.Id)
                                {
                                    // A changed media id replaces all three media resources
                                    // together, so the converted copy stays with its source.
                                    plan.MediaResource = refreshPlanFromProject.MediaResource;
                                    plan.ConvertedMediaResource = refreshPlanFromProject.ConvertedMediaResource;
                                    plan.ConversionMediaResource = refreshPlanFromProject.ConversionMediaResource;
                                    CurrentPlan = plan;
                                }

                                // await refresh image path async
                                await _mediaService.GetImage(CurrentPlan.MediaResource, _loginService.CurrentUser.AccessToken, "", false, true, CurrentProject.Id, true);
                                // When the source media type ends in acad and a converted media
                                // with a type ending in pdf exists, the converted file is
                                // downloaded too. The same test in finally then shows it instead
                                // of the source.
                                if (plan.ConvertedMediaResource != null && plan.ConvertedMediaResource.MimeType.ToLower().EndsWith("pdf")
                                    && plan.MediaResource != null && plan.MediaResource.MimeType.ToLower().EndsWith("acad"))
                                {
                                    await _mediaService.GetImage(CurrentPlan.ConvertedMediaResource, _loginService.CurrentUser.AccessToken, "", false, true, CurrentProject.Id, true);
                                }
                            }
                            catch
                            {
                                // No exception, if no load, continu
                            }
                            finally
                            {
                                // finally runs whether or not the refresh failed, so the plan is
                                // shown with whatever file is on hand.
                                Waiting = false;
                                NotifyOfPropertyChange("Waiting");
                                if (plan.ConvertedMediaResource != null && plan.ConvertedMediaResource.MimeType.ToLower().EndsWith("pdf")
                                    && plan.MediaResource != null && plan.MediaResource.MimeType.ToLower().EndsWith("acad"))
                                {
                                    _drawingService.DwgInViewer(dwgPath, CurrentPlan.ConvertedMediaResource.DownloadedPath);
                                }
                                else
                                {
                                    _drawingService.DwgInViewer(dwgPath, CurrentPlan.MediaResource.DownloadedPath);
                                }
                            }
                        }
                        else
                        {
                            // A plan with no media resource is shown from its local file.
                            _drawingService.DwgInViewer(dwgPath, CurrentPlan.FileInfo.FullName);
                        }


                        // Items are drawn on the viewer drawing only while the items button is
                        // active.
                        if (Plugin.IsButtonItemActive())
                        {
                            _drawingService.DisplayItems(plan, dwgPath, CurrentProject);
                        }

                        RefreshZoningDisplay();
                    }
                    else
                    {
                        _fc1Logger.Information(FC1LoggerForWhat.Error, $"Goto web plan {plan.Name} / {plan.Id}");
                        //paretId for PlanList Parent id for batiment
                        string parentId = plan.Parent.Id == CurrentProject.Root.Id ? "root" : plan.Parent.Id.ToString();
                        // The parent id is "root" for plans directly under the project root,
                        // otherwise the parent folder's id. UseShellExecute opens the address with
                        // the system's default handler.
                        Process.Start(new ProcessStartInfo(_pluginContextService.GetPlanWebUrl(CurrentProject.OrganizationId, CurrentProject.Id, parentId, plan.Id.ToString(), plan.PlanType)) { UseShellExecute = true });
                    }
                }
                else if (localisation is Zone zone)
                {
                    _fc1Logger.Information(FC1LoggerForWhat.Error, $"Goto zone {zone.Name} / {zone.Id}");
                    // The shown zone is a clone, so ZoomOnZone gets the zoning's own zone; a zone
                    // with no counterpart is ignored.
                    Zone linkZone = _zoningService.GetZoneFromClone(CurrentFolder.Zoning, zone);
                    if (linkZone != null)
                    {
                        _zoneService.ZoomOnZone(linkZone, CurrentFolder);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }
            
            _fc1Logger.End();
        }

        /// <summary>
        /// Sets the master plan of CurrentFolder from files the user picks, first creating the
        /// folder's zoning when it has none. Each master blueprint is copied from its original file
        /// to its working file with its xrefs rewritten, and the working files are attached to the
        /// zoning drawing. Project plans made from the picked files are then removed, the zoning is
        /// saved and opened again, its xrefs are reloaded, and the master layer is made active.
        /// </summary>
        public override void AddMasterPlan()
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/AddMasterPlan", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                if (IsCommandInProgress())
                {
                    return;
                }

                AddSourceFilesViewModel viewModel = IoC.Get<AddSourceFilesViewModel>();
                viewModel.Title = _languagesService.GetString("plans.modal.add_master_plan_title");
                viewModel.AskLayerName = false;
                viewModel.IsMultiSelect = true;
                viewModel.CanAddProjectFile = true;
                IoC.Get<IWindowManager>().ShowDialogAsync(viewModel);
                // Only true goes ahead; false and null both leave the folder as it was.
                if (viewModel.DialogResult == true)
                {
                    // add zonzing file
                    if (CurrentFolder.Zoning == null)
                    {
                        // A folder with no zoning gets one first, so SetMasterPlan and the xref
                        // steps below have a zoning drawing to work on.
                        _zoningService.AddZoningFile(CurrentProject, CurrentFolder, null);
                    }

                    // No master layer, set zoning
                    _layerService.SetMasterPlan(CurrentProject, CurrentFolder, viewModel.Plans);

                    // The master layer's blueprints, as SetMasterPlan leaves them, are each copied
                    // from OriginalFileInfo to FileInfo with their xrefs rewritten.
                    foreach (Blueprint blueprint in CurrentFolder.Zoning.MasterLayer.blueprints)
                    {
                        _drawingService.CopyAndChangeXrefs(blueprint.OriginalFileInfo.FullName, blueprint.FileInfo.FullName);
                    }

                    List<string> lst = CurrentFolder.Zoning.MasterLayer.blueprints.Select(b => b.FileInfo.FullName).ToList();
                    _drawingService.AttachNewXrefs(CurrentFolder.Zoning.DrawingFile.FullName, lst);

                    // Remove existing original plans
                    foreach (Plan p in _folderService.GetPlans(_contextService.Project.Root, true).ToArray())
                    {
                        // The plans come from a copy of the project's plan list, because RemoveAll
                        // changes the tree.
                        foreach (FileInfo fileInfo in viewModel.Plans)
                        {
                            // A project plan is removed when its media resource id equals the name
                            // of the directory holding a selected file, compared without regard to
                            // case. Each match is removed once, whatever the number of matching files.
                            if (p.MediaResource == null || !p.MediaResource.Id.Equals(Path.GetFileName(fileInfo.DirectoryName), StringComparison.InvariantCultureIgnoreCase))
                            {
                                continue;
                            }

                            _planService.RemoveAll(CurrentProject, p);
                            break;
                        }
                    }

                    // Save modification into Dwg
                    _zoningService.Save(CurrentFolder.Zoning);

                    // The zoning is saved, then opened again, and only after that are the folder's
                    // xrefs loaded.
                    _zoningService.OpenZoning(CurrentProject, CurrentFolder);

                    _drawingService.LoadXRefs(CurrentFolder);

                    //standard behaviour: active layer after creation
                    ActiveLayer(CurrentFolder.Zoning.MasterLayer, true);

                    OnPropertyChanged("CurrentFolder");
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }

            _fc1Logger.End();
        }

        /// <summary>
        /// Edits the files of a layer through the source files dialog and is shared by both
        /// EditLayer overloads. Blueprints dropped from the list lose their xref, and their drawing
        /// is deleted when it sits in the zoning drawing's folder. The layer service then updates
        /// the blueprints. Each blueprint that doesn't match one from before the edit is copied,
        /// attached as a new xref, and given the old xref's data under a document lock, and then
        /// the xref of its original file is detached. Finally the zoning is saved and its xrefs
        /// reloaded.
        /// </summary>
        private void EditLayerSub(Layer layer)
        {
            try
            {
                if (IsCommandInProgress())
                {
                    return;
                }

                // Snapshot of the blueprints before the edit, used afterwards to tell kept
                // blueprints from new ones.
                ObservableCollection<Blueprint> originalBlueprints = new ObservableCollection<Blueprint>();
                // Taken before the dialog; the xref lookups below run against this document's
                // database.
                Document doc = Application.DocumentManager.MdiActiveDocument;

                AddSourceFilesViewModel viewModel = IoC.Get<AddSourceFilesViewModel>();
                viewModel.Title = _languagesService.GetString("layers.edit_source_files_popin.title");
                viewModel.AskLayerName = true;
                // An unnamed master layer isn't asked for a name.
                if (layer is MasterLayer && string.IsNullOrEmpty(layer.Name))
                {
                    viewModel.AskLayerName = false;
                }

                viewModel.IsMultiSelect = true;
                viewModel.CanAddProjectFile = true;
                viewModel.LayerName = layer.Name;
                viewModel.Plans = new ObservableCollection<FileInfo>(layer.blueprints.Select(b => b.OriginalFileInfo));
                // The list is refilled by the loop below, from each blueprint's OriginalFileInfo
                // after its refresh.
                viewModel.Plans.Clear();
                foreach (Blueprint blueprint in layer.blueprints)
                {
                    // Refresh file infos from blueprints
                    if (File.Exists(blueprint.OriginalFileInfo.FullName))
                    {
                        // A new FileInfo reads the file's attributes again, since a FileInfo keeps
                        // what it read first.
                        blueprint.OriginalFileInfo = new FileInfo(blueprint.OriginalFileInfo.FullName);
                    }

                    viewModel.Plans.Add(blueprint.OriginalFileInfo);
                    originalBlueprints.Add(blueprint);
                }

                IoC.Get<IWindowManager>().ShowDialogAsync(viewModel);
                if (viewModel.DialogResult.GetValueOrDefault())
                {
                    List<FileInfo> newBlueprints = viewModel.Plans.ToList();

                    // Masterlayer produce 1 Xref
                    // We need to erase xref if a plan was removed from the list
                    foreach (Blueprint blueprint in layer.blueprints)
                    {
                        // it removed?
                        if (!viewModel.Plans.Contains(blueprint.OriginalFileInfo))
                        {
                            // Reached when the dialog's list no longer holds this blueprint's own
                            // FileInfo object. FileInfo has no value equality, so Contains
                            // compares references.
                            _drawingService.DetachXRefs(CurrentFolder, layer, blueprint.FileInfo.FullName.Yield());

                            // Erase blueprint's drawing
                            string zoningFileDirectory = Path.GetDirectoryName(CurrentFolder.Zoning.DrawingFile.FullName);
                            // Only a drawing in the zoning drawing's directory, compared without
                            // regard to case, is deleted; a drawing elsewhere stays on disk.
                            if (Path.GetDirectoryName(blueprint.FileInfo.FullName).Equals(zoningFileDirectory, StringComparison.InvariantCultureIgnoreCase))
                            {
                                _drawingService.DeleteFileAndXRef(blueprint.FileInfo.FullName);
                            }
                        }
                    }

                    if (layer is MasterLayer)
                    {
                        // The loop below reads layer.blueprints as the layer service leaves it.
                        _layerService.EditMasterPlan(CurrentProject, CurrentFolder, newBlueprints);
                    }
                    else
                    {
                        _layerService.EditLayer(CurrentProject, CurrentFolder, (SecondaryLayer)layer, viewModel.LayerName, newBlueprints);
                    }

                    foreach (Blueprint blueprint in layer.blueprints)
                    {
                        // isNewBlueprint becomes true when the blueprint has the same original
                        // path and the same FileInfo object as one from before the edit. Such a
                        // blueprint is skipped and gets no new xref.
                        bool isNewBlueprint = false;
                        foreach (Blueprint ob in originalBlueprints)
                        {
                            // ob.FileInfo == blueprint.FileInfo compares object references.
                            if (ob.OriginalFileInfo.FullName == blueprint.OriginalFileInfo.FullName && ob.FileInfo == blueprint.FileInfo)
                            {
                                isNewBlueprint = true;
                                break;
                            }
                        }

                        if (isNewBlueprint)
                        {
                            continue;
                        }

                        _drawingService.CopyAndChangeXrefs(blueprint.OriginalFileInfo.FullName, blueprint.FileInfo.FullName);
                        // The old xref block is looked up by the original file path before the new
                        // xref is attached.
                        ObjectId oldReferenceId = _externalReferenceService.GetXrefBlock(doc.Database, blueprint.OriginalFileInfo.FullName);
                        _drawingService.AttachNewXrefs(CurrentFolder.Zoning.DrawingFile.FullName, blueprint.FileInfo.FullName.Yield());
                        ObjectId newReferenceId = _externalReferenceService.GetXrefBlock(doc.Database, blueprint.FileInfo.FullName);

                        // Copy without writing in xref.refedges because we are inside a transaction, and writedwg or _externalReferenceService.CopyInfoFromXref create locking
                        // Work around, copy it and force save after the end of this transaction, I know, I know it's tricky...
                        using (doc.LockDocument())
                        {
                            _externalReferenceService.CopyInfoFromXref(doc.Database, oldReferenceId, newReferenceId);
                        }

                        // Detached last, after its data has been copied to the new xref.
                        _drawingService.DetachXRefs(CurrentFolder, layer, blueprint.OriginalFileInfo.FullName.Yield());
                    }

                    // Save modification
                    _zoningService.Save(CurrentFolder.Zoning);

                    _drawingService.LoadXRefs(CurrentFolder);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Logs the call and hands the master layer to EditLayerSub.
        /// </summary>
        public override void EditLayer(MasterLayer masterLayer)
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/EditLayer", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            EditLayerSub(masterLayer);
            _fc1Logger.End();
        }

        /// <summary>
        /// Logs the call and hands the secondary layer to EditLayerSub, which passes the name typed
        /// in the dialog on to the layer service.
        /// </summary>
        public override void EditLayer(SecondaryLayer secondaryLayer)
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/EditLayerSecond", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            EditLayerSub(secondaryLayer);
            _fc1Logger.End();
        }

        /// <summary>
        /// Adds a secondary layer to CurrentFolder's zoning from the name and files the user gives.
        /// Each blueprint is copied with its xrefs rewritten, and all of them are attached to the
        /// zoning drawing together. The zoning is then saved and the folder's xrefs reloaded.
        /// CurrentFolder.Zoning must exist by the time AddLayer returns, since its drawing path is
        /// read right after.
        /// </summary>
        public override void AddLayer()
        {
            try
            {
                if (IsCommandInProgress())
                {
                    return;
                }

                AddSourceFilesViewModel viewModel = IoC.Get<AddSourceFilesViewModel>();
                viewModel.Title = _languagesService.GetString("layers.add_layer_popin.title");
                viewModel.AskLayerName = true;
                viewModel.IsMultiSelect = true;
                viewModel.CanAddProjectFile = true;
                IoC.Get<IWindowManager>().ShowDialogAsync(viewModel);
                if (viewModel.DialogResult.GetValueOrDefault())
                {
                    Layer layer = _layerService.AddLayer(CurrentProject, CurrentFolder, viewModel.LayerName, viewModel.Plans);

                    foreach (Blueprint blueprint in layer.blueprints)
                    {
                        _drawingService.CopyAndChangeXrefs(blueprint.OriginalFileInfo.FullName, blueprint.FileInfo.FullName);
                    }

                    List<string> lst = layer.blueprints.Select(b => b.FileInfo.FullName).ToList();
                    _drawingService.AttachNewXrefs(CurrentFolder.Zoning.DrawingFile.FullName, lst);

                    // Save modification
                    _zoningService.Save(CurrentFolder.Zoning);

                    _drawingService.LoadXRefs(CurrentFolder);

                    NotifyOfPropertyChange("CurrentFolder");
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Turns CurrentPlan into a zoning folder; without a current plan nothing happens.
        /// Otherwise a warning asks first, worded by whether the plan has forms or observations.
        /// The zoning service returns the new folder, which becomes CurrentFolder with CurrentPlan
        /// cleared, and its master layer is made active.
        /// </summary>
        public override void CreatePartitioning()
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/CreatePartitioning", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                if (IsCommandInProgress())
                {
                    return;
                }

                if (CurrentPlan != null)
                {
                    AvertViewModel avertViewModel = IoC.Get<AvertViewModel>();
                    avertViewModel.Title = _languagesService.GetString("alert.use_plan.items.title");
                    avertViewModel.Message = _languagesService.GetString("alert.use_plan.items.title");
                    // Forms plus observations above zero selects the warning text for a plan with
                    // items.
                    if (CurrentPlan.NumberOfForms + CurrentPlan.NumberOfObservations > 0)
                    {
                        avertViewModel.Description =
                            _languagesService.GetString("alert.use_plan.items.description_with_items");
                    }
                    else
                    {
                        avertViewModel.Description = _languagesService.GetString("alert.use_plan.items.description_without_items");
                    }

                    IoC.Get<IWindowManager>().ShowDialogAsync(avertViewModel);

                    if (!avertViewModel.DialogResult.GetValueOrDefault())
                    {
                        return;
                    }

                    // use plan
                    Folder folder = _zoningService.CreatePartitioning(CurrentProject, CurrentPlan);
                    CurrentFolder = folder;
                    CurrentPlan = null;

                    //standard behaviour: active layer after creation
                    ActiveLayer(folder.Zoning.MasterLayer, true);

                    NotifyOfPropertyChange("CurrentPlan");
                    NotifyOfPropertyChange("CurrentFolder");
                }
            }
            catch (FolderMaxDepthException)
            {
                // FolderMaxDepthException gets its own alert with no cancel button, instead of the
                // generic error handling.
                AvertViewModel displayAlertViewModel = IoC.Get<AvertViewModel>();
                displayAlertViewModel.Title = _languagesService.GetString("folder.rso.max_depth.title");
                displayAlertViewModel.Message = _languagesService.GetString("folder.rso.max_depth.title");
                displayAlertViewModel.Description = _languagesService.GetString("folder.rso.max_depth.description");
                displayAlertViewModel.DisplayCancel = false;
                IoC.Get<IWindowManager>().ShowDialogAsync(displayAlertViewModel);
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }

            _fc1Logger.End();
        }

        /// <summary>
        /// Collects into errorList the names of folders whose zoning differs from the server's
        /// data, walking down from folderToExport. onlySelected filters only the first level,
        /// because each recursive call passes false. A folder with no zoning, even after
        /// LoadWithoutOpen, is skipped along with all its subfolders. For example, with a selected
        /// A that has a zoning and holds B without one, and B holding C, only A is checked.
        /// </summary>
        private void VerifyZoningBeforePublish(bool onlySelected, Folder folderToExport, List<string> errorList)
        {
            // A copy: GetZonesModified merges the server's changes into the tree as it goes.
            foreach (Localisation l in folderToExport.Locations.ToArray())
            {
                if (!l.Selected && onlySelected)
                {
                    continue;
                }

                if (l is not Folder folder)
                {
                    continue;
                }

                // Folder in edit ?
                if (folder.Zoning?.DrawingFile == null)
                {
                    // Load zoning data for this folder
                    Zoning zoning = _zoningService.LoadWithoutOpen(CurrentProject, folder);
                    // Stored on the folder, so ChoiceOfLayersGetZonings later finds it without
                    // loading it again.
                    folder.Zoning = zoning;
                }

                if (folder.Zoning == null)
                {
                    continue;
                }

                // .Result blocks until the comparison completes, and any warning marks the folder.
                List<RefreshFolderWarning> listResult = _projectService.GetZonesModified(CurrentProject, folder, true, true).Result;

                if (listResult.Any())
                {
                    errorList.Add(folder.Name);
                }

                // Go down into folders
                VerifyZoningBeforePublish(false, folder, errorList);
            }
        }

        /// <summary>
        /// Publishes the top-level folders of the project after the user picks which layers to
        /// publish across all zonings. The names of the open named drawings are collected first and
        /// passed to each PublishFolder call. RefreshZoningDisplay runs after an error too, but not
        /// after the busy-editor or layer-choice exits, which return from inside the try.
        /// </summary>
        public override void PublishAllProject()
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/PublishAllProject", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                if (IsCommandInProgress())
                {
                    return;
                }

                // Every folder of the project, each publishing its own subfolders.
                Folder root = CurrentProject.Root;
                List<string> lstAllOpenNamedDocs = [];
                foreach (Document d in Application.DocumentManager)
                {
                    if (d.IsNamedDrawing)
                    {
                        lstAllOpenNamedDocs.Add(d.Name);
                    }
                }

                // The whole tree from the root is offered, and cancelling the layer choice
                // publishes nothing.
                if (!ChoiceOfLayers(CurrentProject, root, [root]))
                {
                    return;
                }

                // Folders are taken from a copy of the root's list; plans and zones directly under
                // the root are not published.
                foreach (Folder folder in root.Locations.OfType<Folder>().ToArray())
                {
                    _zoningService.PublishFolder(CurrentProject, folder, true, lstAllOpenNamedDocs);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }

            RefreshZoningDisplay();
            _fc1Logger.End();
        }

        /// <summary>
        /// Publishes the zones of CurrentFolder after checking the folder and everything under it
        /// against the server and letting the user choose layers. Any mismatch lists the folders
        /// and stops before publishing. The layer choice covers CurrentFolder's zoning and those of
        /// all its subfolders, and it saves their publish flags.
        /// </summary>
        public override void PublishCurrentZones()
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/PublishCurrentZones", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                if (IsCommandInProgress())
                {
                    return;
                }

                // Export current Folder only selected zones
                Folder folderToExport = CurrentFolder;

                List<string> errorList = [];
                // Passing false checks every subfolder, selected or not.
                VerifyZoningBeforePublish(false, folderToExport, errorList);
                if (errorList.Any())
                {
                    VerifyZoningInfosDisplayNoPublish(errorList);
                    return;
                }

                Localisation[] allLocation = [folderToExport];
                if (!ChoiceOfLayers(CurrentProject, folderToExport, allLocation))
                {
                    return;
                }

                _zoningService.PublishFolderZones(CurrentProject, folderToExport);
                CurrentFolder = folderToExport;
                RefreshZoningDisplay();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }

            _fc1Logger.End();
        }

        /// <summary>
        /// Publishes CurrentFolder with its subfolders. The layer choice is offered over the
        /// parent's tree, so the publish flags of sibling folders' zonings are set and saved as
        /// well. With no parent, the array holds null, which ChoiceOfLayersGetZonings skips, and
        /// the publish goes ahead with no layer dialog.
        /// </summary>
        public override void PublishCurrentFolder()
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/PublishCurrentFolder", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                if (IsCommandInProgress())
                {
                    return;
                }

                // Export current Folder only selected zones and folders
                Folder folderToExport = CurrentFolder;
                List<string> lstAllOpenNamedDocs = [];
                foreach (Document d in Application.DocumentManager)
                {
                    if (d.IsNamedDrawing)
                    {
                        lstAllOpenNamedDocs.Add(d.Name);
                    }
                }

                Localisation[] allLocation = [folderToExport.Parent];

                if (!ChoiceOfLayers(CurrentProject, folderToExport.Parent, allLocation))
                {
                    return;
                }

                _zoningService.PublishFolder(CurrentProject, folderToExport, true, lstAllOpenNamedDocs);
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }

            RefreshZoningDisplay();
            _fc1Logger.End();
        }

        /// <summary>
        /// Builds a folder's label as its path below the project root, joined with " / ", leaving
        /// out the root's name. For Root &gt; A &gt; B &gt; C, C gives "A / B / C" and A gives "A".
        /// A null folder gives an empty string.
        /// </summary>
        private string GetFolderArbo(Folder folder)
        {
            if (folder == null)
            {
                return "";
            }

            string txt = folder.Name;
            while (folder.Parent.Id != CurrentProject.Root.Id)
            {
                folder = folder.Parent;
                txt = folder.Name + " / " + txt;
            }

            return txt;
        }

        /// <summary>
        /// Gathers, in pre-order, the zoning of each folder among locations and beneath them that
        /// can be offered for publishing. A zoning qualifies when it loads, its drawing file exists
        /// on disk, and it has at least one zone. Each kept zoning gets its folder path from
        /// GetFolderArbo as its label. Folders whose zoning is left out are still searched below,
        /// and plans, zones and null entries are skipped.
        /// </summary>
        private List<Zoning> ChoiceOfLayersGetZonings(Project project, Folder baseFolder, Localisation[] locations)
        {
            List<Zoning> lstZonings = [];
            foreach (Localisation localisation in locations)
            {
                // Take the first if it's a folder
                if (localisation is not Folder)
                {
                    continue;
                }

                Folder folder = (Folder)localisation;

                if (folder.Zoning == null)
                {
                    // Loaded zonings stay on their folders.
                    Zoning zoningResult = _zoningService.LoadWithoutOpen(project, folder);
                    folder.Zoning = zoningResult;
                }

                if (folder.Zoning != null && folder.Zoning.DrawingFile.Exists && folder.Zoning.Zones.Count > 0)
                {
                    folder.Zoning.FolderArbo = GetFolderArbo(folder);
                    lstZonings.Add(folder.Zoning);
                }

                // sub folder
                List<Zoning> lst = ChoiceOfLayersGetZonings(project, folder, folder.Locations.ToArray());
                lstZonings.AddRange(lst);
            }

            return lstZonings;
        }

        /// <summary>
        /// Writes the user's layer choice onto each zoning and saves it. Every secondary layer is
        /// first set not to publish. The zoning's row then sets the master flag from its first
        /// slot, and each later slot ticks every secondary layer whose exported name is at the same
        /// index in layerNames. A null slot, meaning the zoning has no such layer, is passed over.
        /// For names [E, P] and a row [true, false, true], the master and the layers exported as P
        /// are published, and E is not.
        /// </summary>
        private void ChoiceOfLayersSetZonings(Project project, Folder baseFolder, List<LayerChoiceList> layerChoiceList, List<Zoning> zoningList, List<string> layerNames)
        {
            foreach (Zoning z in zoningList)
            {
                foreach (SecondaryLayer l in z.SecondaryLayers)
                {
                    l.ToBePublished = false;
                }

                foreach (LayerChoiceList ll in layerChoiceList)
                {
                    if (ll.ZoningId != z.Id)
                    {
                        continue;
                    }

                    // The first slot must hold a value, because .Value throws on null.
                    z.MasterLayer.ToBePublished = ll.SelectedLayers.First().Value;
                    int i = 0;
                    // Slot i + 1 lines up with layerNames[i], so i advances even for null slots.
                    foreach (bool? sel in ll.SelectedLayers.Skip(1))
                    {
                        string l = layerNames[i];
                        i++;
                        if (!sel.HasValue)
                        {
                            continue;
                        }

                        foreach (SecondaryLayer forLayer in z.SecondaryLayers)
                        {
                            if (forLayer.GetExportedName() != l || !sel.GetValueOrDefault())
                            {
                                continue;
                            }

                            forLayer.ToBePublished = true;
                        }
                    }
                }

                // Saved whether or not a row matched. A zoning with no row keeps its master flag
                // and has no secondary layer published.
                _zoningService.Save(z);
            }
        }

        /// <summary>
        /// Asks which layers to publish for every zoning under locations and writes the answer onto
        /// the zonings. The layer names are the distinct exported names of all secondary layers.
        /// Each zoning gets a row whose first slot is the master layer; each next slot, one per
        /// name, is true when the zoning has that layer and null when it hasn't. With Z1 holding E
        /// and P and Z2 holding P, the names are [E, P], Z1's row is [true, true, true], and Z2's
        /// row is [true, null, true]. With no secondary layer at all, no dialog appears and true is
        /// returned; cancelling returns false with nothing saved.
        /// </summary>
        private bool ChoiceOfLayers(Project project, Folder baseFolder, Localisation[] locations)
        {
            List<Zoning> lstZonings = ChoiceOfLayersGetZonings(project, baseFolder, locations);
            List<string> layerNames = [];
            foreach (Zoning zoning in lstZonings)
            {
                foreach (SecondaryLayer layer in zoning.SecondaryLayers)
                {
                    layerNames.Add(layer.GetExportedName());
                }
            }

            layerNames = layerNames.Distinct().ToList();

            List<LayerChoiceList> layerChoiceList = [];
            foreach (Zoning zoning in lstZonings)
            {
                LayerChoiceList lcl = new()
                {
                    ZoningId = zoning.Id,
                    ZoningName = zoning.FolderArbo
                };
                // Master layer slot, ticked by default.
                lcl.SelectedLayers.Add(true);
                foreach (string layer in layerNames)
                {
                    bool foundLayer = false;
                    foreach (SecondaryLayer zoningLayer in zoning.SecondaryLayers)
                    {
                        if (zoningLayer.GetExportedName() != layer)
                        {
                            continue;
                        }

                        // Defaults to ticked when the zoning has a layer of this name. Layers
                        // sharing one exported name share its one slot.
                        lcl.SelectedLayers.Add(true);
                        foundLayer = true;
                        break;
                    }

                    if (!foundLayer)
                    {
                        lcl.SelectedLayers.Add(null);
                    }
                }

                layerChoiceList.Add(lcl);
            }

            //if not secondary layer : publish all
            if (layerNames.Count <= 0)
            {
                // Each zoning is saved with its master flag set to true, since each row holds only
                // that slot.
                ChoiceOfLayersSetZonings(project, baseFolder, layerChoiceList, lstZonings, layerNames);
                return true;
            }

            LayerChoiceViewModel viewModel = IoC.Get<LayerChoiceViewModel>();
            viewModel.Title = _languagesService.GetString("LayerChoice.Title");
            viewModel.InitData(layerChoiceList, layerNames);
            // Cleared before the dialog is shown, so only this dialog's answer is read below.
            viewModel.DialogResult = null;
            IoC.Get<IWindowManager>().ShowDialogAsync(viewModel);
            if (!viewModel.DialogResult.GetValueOrDefault())
            {
                return false;
            }

            // RestitData copies the dialog's ticks back into layerChoiceList before they are
            // applied.
            viewModel.RestitData(layerChoiceList);
            ChoiceOfLayersSetZonings(project, baseFolder, layerChoiceList, lstZonings, layerNames);

            return true;
        }

        /// <summary>
        /// Publishes the selected subfolders of CurrentFolder, or all of them when onlySelected is
        /// false. The project's locations are refreshed, the folders are checked against the
        /// server, and any mismatch stops the publish. The user then picks layers for the same
        /// locations. Each published folder replaces the old one at its index in
        /// CurrentFolder.Locations, and plans and zones in the selection are not published.
        /// </summary>
        public override void PublishToProject(bool onlySelected = true, bool checkCommandInProgress = true)
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/PublishToProject", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                if (checkCommandInProgress && IsCommandInProgress())
                {
                    return;
                }

                // Refresh current project data
                _projectService.UpdateProjectLocations(CurrentProject);

                // Export current Folder only selected zones and folders
                Folder folderToExport = CurrentFolder;

                List<string> errorList = [];
                VerifyZoningBeforePublish(onlySelected, folderToExport, errorList);
                if (errorList.Any())
                {
                    VerifyZoningInfosDisplayNoPublish(errorList);
                    return;
                }

                // A fixed array, so replacing entries of Locations in the loop below doesn't
                // disturb it.
                Localisation[] allLocation = onlySelected ? folderToExport.Locations.Where(l => l.Selected).ToArray() : folderToExport.Locations.ToArray();

                if (!ChoiceOfLayers(CurrentProject, folderToExport, allLocation))
                {
                    return;
                }

                List<string> lstAllOpenNamedDocs = [];
                foreach (Document d in Application.DocumentManager)
                {
                    if (d.IsNamedDrawing)
                    {
                        lstAllOpenNamedDocs.Add(d.Name);
                    }
                }

                foreach (Localisation selectedLocation in allLocation)
                {
                    if (selectedLocation is Folder subFolder)
                    {
                        try
                        {
                            Folder newSubFolder = _zoningService.PublishFolder(CurrentProject, subFolder, true, lstAllOpenNamedDocs);
                            // IndexOf is taken from the live list, where selectedLocation still
                            // sits until this replacement.
                            folderToExport.Locations[folderToExport.Locations.IndexOf(selectedLocation)] = newSubFolder;
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception ex)
                        {
                            // GeneralModelingFailure is rethrown with a localized message naming
                            // the folder, and the outer catch shows it. Other AutoCAD errors pass
                            // through unchanged, and the remaining folders are not published.
                            if (ex.ErrorStatus == Autodesk.AutoCAD.Runtime.ErrorStatus.GeneralModelingFailure)
                            {
                                string errorMessage = string.Format(_languagesService.GetString("Project.publish.PngLengthError.Message"), subFolder.Name);
                                throw new Autodesk.AutoCAD.Runtime.Exception(ex.ErrorStatus, errorMessage);
                            }

                            throw;
                        }
                    }
                }

                CurrentFolder = folderToExport;
                RefreshZoningDisplay();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }

            _fc1Logger.End();
        }

        /// <summary>
        /// Selects a layer: forceActive sets IsSelected, otherwise IsSelected is toggled. The
        /// folder's xrefs are then reloaded with the new selection, and the palette re-reads
        /// CurrentFolder. AddMasterPlan and CreatePartitioning call it with true after creating a
        /// master layer.
        /// </summary>
        public override void ActiveLayer(Layer layer, bool forceActive = false)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Error, $"BrowserPaletteViewModel/ActiveLayer for {layer.Id} with {forceActive}");
            try
            {
                if (IsCommandInProgress())
                {
                    return;
                }

                if (forceActive)
                {
                    layer.IsSelected = true;
                }
                else
                {
                    layer.IsSelected = !layer.IsSelected;
                }

                _drawingService.LoadXRefs(CurrentFolder);

                NotifyOfPropertyChange("CurrentFolder");
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }
        }

        public override void RenameLayer(Layer layer)
        {
            // The layer service does the rename after the name prompt, and the palette then
            // re-reads CurrentFolder.
            _fc1Logger.Begin("BrowserPaletteViewModel/RenameLayer", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                if (IsCommandInProgress())
                {
                    return;
                }

                GetTextViewModel getTextViewModel = IoC.Get<GetTextViewModel>();
                getTextViewModel.Title = _languagesService.GetString("plans.modal.title_rename");
                getTextViewModel.NewText = layer.Name;
                IoC.Get<IWindowManager>().ShowDialogAsync(getTextViewModel);
                if (getTextViewModel.DialogResult.GetValueOrDefault())
                {
                    _layerService.RenameLayer(layer, getTextViewModel.NewText);

                    NotifyOfPropertyChange("CurrentFolder");
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }

            _fc1Logger.End();
        }

        /// <summary>
        /// Delete MasterLayer xref without delete the drawing
        /// </summary>
        public override void DeleteLayer(MasterLayer masterLayer)
        {
            // Removes the master layer of CurrentFolder's zoning after a confirmation.
            // DeleteLayerFiles deletes the layer drawings, then the zoning drawing itself is
            // deleted and the folder's zoning cleared. The layer acted on is the one held by
            // CurrentFolder.Zoning.
            _fc1Logger.Begin("BrowserPaletteViewModel/DeleteLayer", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                if (IsCommandInProgress())
                {
                    return;
                }

                DeleteViewModel viewModel = IoC.Get<DeleteViewModel>();
                viewModel.Title = _languagesService.GetString("plans.modal.delete_master.title");
                viewModel.Message = _languagesService.GetString("plans.modal.delete_master.message");
                IoC.Get<IWindowManager>().ShowDialogAsync(viewModel);
                if (viewModel.DialogResult.GetValueOrDefault())
                {
                    // Remove referenced blueprint
                    Folder folder = CurrentFolder;

                    // Erase main xref + blueprint's drawing
                    DeleteLayerFiles(folder);

                    // Verify the opened zoning is not the Mainlayer
                    if (folder.Zoning != null && folder.Zoning.DrawingFile != null)
                    {
                        _drawingService.DeleteDrawing(folder.Zoning.DrawingFile.FullName);
                        folder.Zoning = null;
                    }

                    RefreshZoningDisplay();
                    NotifyOfPropertyChange("CurrentFolder");
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }

            _fc1Logger.End();
        }

        /// <summary>
        /// Deletes a folder's layer drawings and drops its master plan. Nothing happens without a
        /// zoning or a master layer, and the zoning must have a drawing file because its directory
        /// is read. A master blueprint is deleted only when it sits in the zoning drawing's
        /// directory, compared without regard to case. Every secondary-layer blueprint is deleted
        /// wherever it sits. DeleteLocalisation, DeleteCurrentFolder and the master DeleteLayer
        /// call it.
        /// </summary>
        private void DeleteLayerFiles(Folder folder)
        {
            if (folder.Zoning == null || folder.Zoning.MasterLayer == null)
            {
                return;
            }

            // Available if zoning is in error
            string zoningFileDirectory = Path.GetDirectoryName(folder.Zoning.DrawingFile.FullName);

            // Erase main xref + blueprint's drawing
            foreach (Blueprint masterLayerBlueprint in folder.Zoning.MasterLayer.blueprints)
            {
                // Remove only this on disc
                if (Path.GetDirectoryName(masterLayerBlueprint.FileInfo.FullName).Equals(zoningFileDirectory, StringComparison.InvariantCultureIgnoreCase))
                {
                    _drawingService.DeleteFileAndXRef(masterLayerBlueprint.FileInfo.FullName);
                }
            }

            // Erase secondary layer
            foreach (SecondaryLayer layer in folder.Zoning.SecondaryLayers)
            {
                foreach (Blueprint blueprint in layer.blueprints)
                {
                    _drawingService.DeleteFileAndXRef(blueprint.FileInfo.FullName);
                }
            }

            _layerService.DeleteMasterPlan(folder);
        }

        /// <summary>
        /// Delete SecondaryLayer xref without delete the drawing
        /// </summary>
        public override void DeleteLayer(SecondaryLayer layer)
        {
            // Removes a secondary layer after a confirmation: its xrefs are detached, its
            // blueprint drawings deleted, and the layer dropped from the zoning, which is then
            // saved. Plans made from the layer for each zone are deleted locally and on the server
            // when they hold no observations or forms, and plans with content stay. For a layer
            // mapping Z1 to P1 and Z2 to P2, with P1 holding three observations, only P2 is
            // deleted. The folder and plan lists are then fetched again from the server.
            _fc1Logger.Begin("BrowserPaletteViewModel/DeleteLayer", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                if (IsCommandInProgress())
                {
                    return;
                }

                DeleteViewModel viewModel = IoC.Get<DeleteViewModel>();
                viewModel.Title = _languagesService.GetString("plans.modal.delete_plan.title");
                viewModel.Message = _languagesService.GetString("plans.modal.delete_plan.description");
                IoC.Get<IWindowManager>().ShowDialogAsync(viewModel);
                if (viewModel.DialogResult.GetValueOrDefault())
                {
                    _drawingService.DetachXRefs(CurrentFolder, layer, null);
                    // Remove blueprints layer
                    foreach (Blueprint blueprint in layer.blueprints)
                    {
                        _drawingService.DeleteFileAndXRef(blueprint.FileInfo.FullName);
                    }

                    _layerService.DeleteSecondaryLayer(CurrentFolder, layer);

                    // Save modification
                    _zoningService.Save(CurrentFolder.Zoning);

                    //refresh project plan and folder
                    _projectService.UpdateProjectLocations(CurrentProject);

                    //delete plan if unfilled
                    foreach (Zone zone in CurrentFolder.Zoning.Zones)
                    {
                        // ZoneIdPlanId maps each zone id to the plan made for it on this layer. It
                        // is read from the layer object still held here, after the layer has left
                        // the zoning.
                        foreach (KeyValuePair<Guid, Guid> planForZone in layer.ZoneIdPlanId)
                        {
                            if (planForZone.Key == zone.Id)
                            {
                                // The plan is searched under CurrentFolder, not under the project
                                // root.
                                Plan plan = _planService.GetPlanFromId(CurrentFolder, planForZone.Value);
                                if (plan != null && (plan.NumberOfObservations + plan.NumberOfForms) <= 0)
                                {
                                    _planService.Remove(plan.Parent, plan);
                                    _planService.DeletePlanSave(CurrentProject.Id, plan, _loginService.CurrentUser.AccessToken);
                                }
                            }
                        }
                    }

                    // refresh local data after delete request
                    _projectService.GetProjectFoldersUpdatedList(CurrentProject.Id, _loginService.CurrentUser.AccessToken, false);
                    _projectService.GetProjectPlansUpdatedList(CurrentProject.Id, _loginService.CurrentUser.AccessToken, false);

                    NotifyOfPropertyChange("CurrentFolder");

                    RefreshZoningDisplay();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }

            _fc1Logger.End();
        }

        /// <summary>
        /// Renames the folder or plan the palette is on. The prompt starts from the current
        /// folder's name when there is one, else from the plan's. After confirmation, a current
        /// folder is renamed and saved with its zoning path updated, and a current plan is renamed
        /// and saved. When both are set, both get the same text.
        /// </summary>
        public override void RenameCurrentLocalisation()
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/RenameCurrentLocalisation", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                if (IsCommandInProgress())
                {
                    return;
                }

                if (CurrentFolder == null && CurrentPlan == null)
                {
                    return;
                }

                GetTextViewModel getTextViewModel = IoC.Get<GetTextViewModel>();
                getTextViewModel.Title = _languagesService.GetString("plans.modal.title_rename");
                getTextViewModel.NewText = CurrentFolder != null ? CurrentFolder.Name : CurrentPlan.Name;
                IoC.Get<IWindowManager>().ShowDialogAsync(getTextViewModel);
                if (getTextViewModel.DialogResult.GetValueOrDefault())
                {
                    if (CurrentFolder != null)
                    {
                        _folderService.Rename(CurrentFolder, getTextViewModel.NewText);

                        // Update locally & remotly
                        _folderService.RenameFolderSave(CurrentProject, CurrentFolder, _loginService.CurrentUser.AccessToken);

                        if (CurrentFolder.Zoning != null)
                        {
                            _zoningService.UpdateZoningFilePath(CurrentProject, CurrentFolder);
                        }
                    }

                    if (CurrentPlan != null)
                    {
                        _planService.Rename(CurrentPlan, getTextViewModel.NewText);

                        // Update locally & remotly
                        _planService.RenamePlanSave(CurrentProject, CurrentPlan, _loginService.CurrentUser.AccessToken);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }

            _fc1Logger.End();
        }

        /// <summary>
        /// Hides the hatches of the selected zones. Each shown clone is mapped to its zoning zone,
        /// and ZoneHatchOnOff receives true, the value ShowHideAllHatch passes when hiding.
        /// </summary>
        public override void HideZoneHatch()
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/HideZoneHatch", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                if (IsCommandInProgress())
                {
                    return;
                }

                List<Zone> zones = new List<Zone>();

                foreach (Zone z in CurrentFolder.Locations.Where(e => e.Selected && e is Zone).Cast<Zone>().ToList())
                {
                    zones.Add(_zoningService.GetZoneFromClone(CurrentFolder.Zoning, z));
                }

                _zoneService.ZoneHatchOnOff(zones, CurrentFolder, true);
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }
            
            _fc1Logger.End();
        }

        /// <summary>
        /// Same as HideZoneHatch but passes false, which shows the hatches again.
        /// </summary>
        public override void ShowZoneHatch()
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/ShowZoneHatch", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                if (IsCommandInProgress())
                {
                    return;
                }

                List<Zone> zones = new List<Zone>();

                foreach (Zone z in CurrentFolder.Locations.Where(e => e.Selected && e is Zone).Cast<Zone>().ToList())
                {
                    zones.Add(_zoningService.GetZoneFromClone(CurrentFolder.Zoning, z));
                }

                _zoneService.ZoneHatchOnOff(zones, CurrentFolder, false);
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }

            _fc1Logger.End();
        }

        /// <summary>
        /// True only when both the zone service and the sector service report hatches on for
        /// CurrentFolder.
        /// </summary>
        protected override bool CheckHasHatch()
        {
            return _zoneService.CheckHasHatchOn(CurrentFolder) && _sectorService.CheckHasHatchOn(CurrentFolder);
        }

        /// <summary>
        /// Turns every zone hatch of CurrentFolder's zoning and every sector hatch on or off.
        /// ZoneHatchOnOff and SectorHatchOnOff take a hide flag, hence !show. CurrentFolder.Zoning
        /// must be set, or the error goes to ExceptionManager. The two hatch-state properties are
        /// raised so bindings on them re-read.
        /// </summary>
        private void ShowHideAllHatch(bool show)
        {
            try
            {
                _zoneService.ZoneHatchOnOff(CurrentFolder.Zoning.Zones, CurrentFolder, !show);
                _sectorService.SectorHatchOnOff(CurrentFolder, !show);
                OnPropertyChanged("IsCurrentAFolderZoningWithHatches");
                OnPropertyChanged("IsCurrentAFolderZoningWithoutHatches");
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Logs and shows all hatches; MoveInsideFolder calls it each time a zoning folder is
        /// entered.
        /// </summary>
        public override void ShowAllHatches()
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/ShowAllHatches", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            ShowHideAllHatch(true);
            _fc1Logger.End();
        }

        /// <summary>
        /// Logs the call and hides every zone and sector hatch through ShowHideAllHatch.
        /// </summary>
        public override void HideAllHatches()
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/HideAllHatches", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            ShowHideAllHatch(false);
            _fc1Logger.End();
        }

        /// <summary>
        /// when an ascad document is open, be sure that currentFolder is the corresponding folder
        /// </summary>
        /// <param name="document"></param>
        public void SwitchDocumentProcess(Document document)
        {
            // Keeps the palette on the folder whose zoning drawing is the given document. With a
            // loaded project, the document's real path is compared with CurrentFolder's zoning
            // drawing. On a mismatch, GetSwitchFolder is asked for a folder given the root and the
            // path; a folder found ends search mode and becomes CurrentFolder, and a null answer
            // keeps CurrentFolder. The display is refreshed either way while a project is loaded.
            try
            {
                if (CurrentProject?.Id != null)
                {
                    _fc1Logger.Begin("BrowserPaletteViewModel/SwitchDocumentProcess", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
                    // Check if the current folder correspond to the Document drawing folder
                    string dwgPath = document.Database.GetRealPath();

                    // The comparison is exact, so paths that differ only in letter case count as
                    // different.
                    if (CurrentFolder?.Zoning?.DrawingFile == null || CurrentFolder.Zoning.DrawingFile.FullName != dwgPath)
                    {
                        Folder switchFolder = GetSwitchFolder(CurrentProject.Root, dwgPath);
                        if (switchFolder != null)
                        {
                            SearchMode = false;
                            CurrentFolder = switchFolder;
                            NotifyOfPropertyChange("CurrentFolder");
                        }
                    }
                    
                    RefreshZoningDisplay();
                    _fc1Logger.End();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Rebuilds the zones listed in CurrentFolder.Locations from CurrentFolder.Zoning and
        /// refreshes filters and selection state. It raises the folder and zoning properties, then
        /// enables the tool palette only when the active drawing is CurrentFolder's zoning drawing.
        /// Many handlers call it after changing a zoning. With no CurrentFolder, the tool palette
        /// is disabled and nothing else changes.
        /// </summary>
        public override void RefreshZoningDisplay()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Error, "refresh paletts content");
            try
            {
                // Refresh zones list with zoning data only
                if (CurrentFolder != null)
                {
                    // A copy is enumerated, because removing from the collection being enumerated
                    // would throw.
                    foreach (Localisation l in CurrentFolder.Locations.Where(e => e is Zone).ToList())
                    {
                        CurrentFolder.Locations.Remove(l);
                    }

                    if (CurrentFolder.Zoning != null)
                    {
                        // Zones are re-added in the zoning's order, after the folder's other
                        // locations; SortZones relies on this order.
                        foreach (Zone z in CurrentFolder.Zoning.Zones)
                        {
                            // Use CLONE to avoid two zones with the same ID in the tree with parent relationship
                            CurrentFolder.Locations.Add((Localisation)z.Clone());
                        }
                    }

                    InitFilters();
                    TestAllChecked();
                    OnPropertyChanged("CurrentFolder");
                    OnPropertyChanged("IsFolderRoot");
                    OnPropertyChanged("IsCurrentAFolder");
                    OnPropertyChanged("IsCurrentAFolderZoning");
                    OnPropertyChanged("IsCurrentAFolderZoningWithHatches");
                    OnPropertyChanged("IsCurrentAFolderZoningWithoutHatches");
                    ThenCheckChanged();

                    // Verify the current folder if it's named ascad document
                    bool isOpen = false;
                    // isOpen stays false with no active document or no zoning.
                    if (Application.DocumentManager.MdiActiveDocument != null && CurrentFolder.Zoning != null)
                    {
                        // string.Equals here is ordinal and case-sensitive, so a path that differs
                        // only in letter case leaves the tool palette disabled.
                        isOpen = CurrentFolder.Zoning.DrawingFile.FullName.Equals(Application.DocumentManager.MdiActiveDocument.Database.GetRealPath());
                    }

                    PaletteManager.UpdateToolPalette(isOpen);
                }
                else
                {
                    // Disable last project folder + plan selection
                    PaletteManager.UpdateToolPalette(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Redraws the items of CurrentPlan on the viewer drawing, or erases them when the items
        /// button is off. Before that, with the button on, the project's items are loaded when it
        /// lacks observation priorities or statuses. Nothing is drawn or erased when the viewer
        /// drawing isn't open or no plan is current.
        /// </summary>
        public override void RefreshItems()
        {
            //refresh action in current plan
            _fc1Logger.Information(FC1LoggerForWhat.Error, "BrowserPaletteViewModel/RefreshItems");
            if (Plugin.IsButtonItemActive())
            {
                if (CurrentProject.ObservationPriorities.Count <= 0 || CurrentProject.ObservationStatus.Count <= 0)
                {
                    Waiting = true;
                    NotifyOfPropertyChange("Waiting");
                    // GetAwaiter().GetResult() blocks the calling thread until the load finishes
                    // and rethrows its exception unwrapped.
                    Task.Run(() => _projectService.GetItems(CurrentProject)).GetAwaiter().GetResult();

                    Waiting = false;
                    NotifyOfPropertyChange("Waiting");
                }
            }

            string dwgPath = Path.Combine(_pluginContextService.GetCachePath(), "Viewer.dwg");
            if (DrawingUtils.IsOpen(dwgPath) == null)
            {
                return;
            }

            if (CurrentPlan == null)
            {
                return;
            }

            Plan plan = CurrentPlan;
            if (Plugin.IsButtonItemActive())
            {
                _drawingService.DisplayItems(plan, dwgPath, CurrentProject);
            }
            else
            {
                _drawingService.EraseItems(plan, dwgPath);
            }
        }

        /// <summary>
        /// Like RefreshItems, but draws the items by module and never erases them; with the items
        /// button off it does nothing. It doesn't load missing project items first.
        /// </summary>
        public void RefreshItemsByModule()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Error, "BrowserPaletteViewModel/RefreshItemsByModule");
            if (CurrentPlan == null)
            {
                return;
            }

            string dwgPath = Path.Combine(_pluginContextService.GetCachePath(), "Viewer.dwg");
            if (DrawingUtils.IsOpen(dwgPath) == null)
            {
                return;
            }

            Plan plan = CurrentPlan;
            if (Plugin.IsButtonItemActive())
            {
                _drawingService.DisplayItemsByModules(plan, dwgPath, CurrentProject);
            }
        }

        /// <summary>
        /// Runs the zoning service's local check of a folder before its zone list is published. A
        /// failure shows an error naming the folder and returns false, which ExportZonesList treats
        /// as a stop.
        /// </summary>
        private async Task<bool> ExportZonesListVerify(Folder folder, List<Plan> plans)
        {
            bool ok = await _zoningService.PublishZoneListFolderLocalVerify(CurrentProject, folder, plans);
            if (!ok)
            {
                ErrorViewModel errVM = IoC.Get<ErrorViewModel>();
                errVM.Title = _languagesService.GetString("GenA0.Error.title");
                errVM.Error = _languagesService.GetString("GenA0.Error.message");
                errVM.Init(true);
                errVM.Description = string.Format(_languagesService.GetString("GenA0.Error.description"), folder.Name) + Environment.NewLine
                    + _languagesService.GetString("GenA0.Error.description1");
                await IoC.Get<IWindowManager>().ShowDialogAsync(errVM);
            }

            return ok;
        }

        /// <summary>
        /// Publishes the zone lists of the selected folders in two phases. First the server's plan
        /// and folder lists are fetched. Each selected folder and each of its direct subfolders
        /// takes its server media resource and is checked with ExportZonesListVerify, and one
        /// failure or error ends the method with nothing published. Then each selected folder is
        /// published with the fetched lists, and the palette returns to the root. Being async void,
        /// it returns to its caller at the first await.
        /// </summary>
        public override async void ExportZonesList()
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/ExportZonesList", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            Waiting = true;
            NotifyOfPropertyChange("Waiting");
            List<Plan> plans = null;
            List<Folder> folders = null;
            // The selection is fixed before the awaits, so both phases work on the same folders.
            Localisation[] locations = CurrentFolder.Locations.Where(l => l.Selected).ToArray();
            bool ok = true;

            try
            {
                plans = _projectService.GetProjectPlans(CurrentProject.Id, _loginService.CurrentUser.AccessToken);
                folders = _projectService.GetProjectFolders(CurrentProject.Id, _loginService.CurrentUser.AccessToken);
                foreach (Localisation parlocalisation in locations)
                {
                    if (parlocalisation is Folder folder)
                    {
                        // A folder absent from the server's list keeps its own media resource.
                        Folder parfolder = folders.FirstOrDefault(e => e.Id == folder.Id);
                        if (parfolder != null)
                        {
                            folder.MediaResource = parfolder.MediaResource;
                        }

                        ok = await ExportZonesListVerify(folder, plans);
                        if (!ok)
                        {
                            break;
                        }

                        // Only direct subfolders are checked; deeper folders aren't visited here.
                        for (int i = 0; i < folder.Locations.Count; i++)
                        {
                            if (folder.Locations[i] is Folder locfolder)
                            {
                                Folder subfolder = folders.FirstOrDefault(e => e.Id == locfolder.Id);
                                if (subfolder != null)
                                {
                                    locfolder.MediaResource = subfolder.MediaResource;
                                }

                                ok = await ExportZonesListVerify(locfolder, plans);
                                if (!ok)
                                {
                                    // Leaves the subfolder loop only; the check just below then
                                    // leaves the outer loop too.
                                    break;
                                }
                            }
                        }

                        if (!ok)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An error during the checks counts as a failure, so the publish phase is skipped.
                ok = false;
                ExceptionManager.HandleException(ex, true);
            }
            finally
            {
                Waiting = false;
                NotifyOfPropertyChange("Waiting");
            }

            if (!ok)
            {
                return;
            }

            Waiting = true;
            NotifyOfPropertyChange("Waiting");
            try
            {
                foreach (Localisation localisation in locations)
                {
                    if (localisation is Folder folder)
                    {
                        await _zoningService.PublishZoneList(CurrentProject, folder, true, null, plans, folders);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }
            finally
            {
                // The palette returns to the root whether or not publishing failed.
                CurrentFolder = CurrentProject.Root;
                Waiting = false;
                NotifyOfPropertyChange("Waiting");
                RefreshZoningDisplay();
            }

            _fc1Logger.End();
        }

        /// <summary>
        /// Creates a sibling copy of a folder under the same parent. The name is the folder's name,
        /// a space, and the localized duplicate suffix, with " (n)" appended when siblings already
        /// start with it. For a folder A, suffix S and siblings "A S" and "A S (2)", the count is 2
        /// and the name is "A S (3)". When the source has a zoning drawing, AddZoningFile gets its
        /// path, and every master and secondary blueprint is copied to a path where the source
        /// folder's id becomes the new one. The new zoning is then reset, marked as having a valid
        /// measure, and saved.
        /// </summary>
        protected override void DuplicateFolder(Folder folder)
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/DuplicateFolder", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                // IF Command in progress, do nothing
                if (IsCommandInProgress())
                {
                    return;
                }

                //create new folder
                string newName = folder.Name + " " + _languagesService.GetString("plan.duplicate.name");
                // StartsWith counts every sibling that begins with the new name, including one
                // that only shares the prefix.
                int dupcount = folder.Parent.Locations.Where(l => l.Name.StartsWith(newName)).Count();
                if (dupcount > 0)
                {
                    newName = $"{newName} ({dupcount + 1})";
                }

                Folder newFolder = _folderService.CreateFolder(CurrentProject, folder.Parent, newName);
                string root = _projectService.GetCachePath(CurrentProject);
                string path = _folderService.GetCachePath(root, newFolder);
                // LoadWithoutOpen gives the zoning without opening its drawing; a folder that
                // still has none is copied as an empty folder.
                if (folder.Zoning == null)
                {
                    folder.Zoning = _zoningService.LoadWithoutOpen(CurrentProject, folder);
                }

                if (folder.Zoning?.DrawingFile != null)
                {
                    // The source's xrefs are made relative before its drawing is used, and the
                    // copy's xrefs are made relative again once its blueprints are in place.
                    _drawingService.ChangeXRefToRelative(folder);
                    //add zone file
                    _zoningService.AddZoningFile(CurrentProject, newFolder, folder.Zoning.DrawingFile.FullName);

                    // use the same master layer
                    newFolder.Zoning.MasterLayer = new MasterLayer();
                    newFolder.Zoning.MasterLayer.Name = folder.Zoning.MasterLayer.Name;
                    newFolder.Zoning.MasterLayer.blueprints = new List<Blueprint>();
                    foreach (Blueprint blueprint in folder.Zoning.MasterLayer.blueprints)
                    {
                        Blueprint bl = new Blueprint();
                        string finalname = blueprint.FileInfo.FullName;
                        // Every occurrence of the source folder's id in the full path becomes the
                        // new folder's id, so a path segment named after the old id is renamed. A
                        // path without the id stays unchanged.
                        string newFileName = finalname.Replace(folder.Id.ToString(), newFolder.Id.ToString());
                        //copy mediaresource
                        _drawingService.CopyAndChangeXrefs(finalname, newFileName);

                        bl.FileInfo = new FileInfo(newFileName);
                        // OriginalFileInfo points at the copy as well, so the new folder's
                        // blueprints don't refer to the source's files.
                        bl.OriginalFileInfo = new FileInfo(newFileName);
                        newFolder.Zoning.MasterLayer.blueprints.Add(bl);
                    }

                    //copy secondary layer
                    foreach (SecondaryLayer layer in folder.Zoning.SecondaryLayers)
                    {
                        SecondaryLayer lay = new SecondaryLayer();
                        lay.Name = layer.Name;
                        lay.blueprints = new List<Blueprint>();
                        foreach (Blueprint blueprint in layer.blueprints)
                        {
                            string finalname = blueprint.FileInfo.FullName;
                            string newFileName = finalname.Replace(folder.Id.ToString(), newFolder.Id.ToString());
                            //copy mediaresource
                            _drawingService.CopyAndChangeXrefs(finalname, newFileName);

                            Blueprint bl = new Blueprint();
                            bl.FileInfo = new FileInfo(newFileName);
                            bl.OriginalFileInfo = new FileInfo(newFileName);
                            lay.blueprints.Add(bl);
                        }

                        newFolder.Zoning.SecondaryLayers.Add(lay);
                    }

                    _drawingService.ChangeXRefToRelative(newFolder);
                    _drawingService.LoadXRefs(newFolder);
                    // ResetZonsing is applied to the new zoning drawing once the layers are
                    // attached, and DeletedZones starts empty before the save.
                    _zoningService.ResetZonsing(newFolder.Zoning.DrawingFile.FullName);
                    newFolder.Zoning.HasValidMeasure = true;
                    newFolder.Zoning.DeletedZones = new List<Zone>();
                    _zoningService.Save(newFolder.Zoning);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }
            
            _fc1Logger.End();
        }

        /// <summary>
        /// Sorts CurrentFolder's zones by name, only when the folder has a zoning. The sorted
        /// zoning replaces the old one and is saved, the active drawing is saved, and the list is
        /// rebuilt in the new order.
        /// </summary>
        public override void SortZones()
        {
            if (CurrentFolder == null || !IsCurrentAFolderZoning)
            {
                return;
            }

            _fc1Logger.Begin("BrowserPaletteViewModel/SortZones", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            CurrentFolder.Zoning = _zoningService.SortZonesByName(CurrentFolder.Zoning);
            _zoningService.Save(CurrentFolder.Zoning);
            EditorUtils.QuickSave();
            RefreshZoningDisplay();
            _fc1Logger.End();
        }

        /// <summary>
        /// Loads a project's locations when the current project changes. After a project with an id
        /// is set, local and server data are compared. When they differ, a dialog's result decides:
        /// null cancels and clears Project.Instance, and any other result goes to GetLocations as
        /// eraseMode, which stays false when nothing differs. Any error also clears the project. In
        /// every case the palette then goes to the project root and the filters are rebuilt.
        /// </summary>
        protected override async void CurrentProjectChanged(object sender, EventArgs e)
        {
            _fc1Logger.Begin("CurrentProjectChanged", CurrentProject.Organization?.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            OnPropertyChanged("CurrentProject");
            OnPropertyChanged("IsCurrentProjectNotEmpty");
            if (!string.IsNullOrEmpty(CurrentProject.Id))
            {
                Waiting = true;
                OnPropertyChanged("Waiting");

                try
                {
                    _fc1Logger.Information(FC1LoggerForWhat.Error, "Verify local/distant datas");
                    bool? eraseMode = false;
                    // ConfigureAwait(true) resumes on the captured context, so the dialog and
                    // property changes after it run there.
                    List<RefreshWarning> result = await _projectService.GetLocationsZoningNeedRefresh(CurrentProject, null).ConfigureAwait(true);
                    Waiting = false;
                    OnPropertyChanged("Waiting");
                    if (result.Any())
                    {
                        _fc1Logger.Information(FC1LoggerForWhat.Error, "Ask for choice local/distant");
                        // Display a ask screen
                        RefreshWarningViewModel refreshWarningViewModel = IoC.Get<RefreshWarningViewModel>();
                        refreshWarningViewModel.DialogResult = null;
                        refreshWarningViewModel.Initialize(result);
                        IoC.Get<IWindowManager>().ShowDialogAsync(refreshWarningViewModel);
                        eraseMode = refreshWarningViewModel.DialogResult;
                    }

                    // A null DialogResult, the dialog's third answer, cancels the load.
                    if (!eraseMode.HasValue)
                    {
                        // Close project
                        _fc1Logger.Information(FC1LoggerForWhat.Error, "Project load canceled");
                        Project.Instance = null;
                    }
                    else
                    {
                        Waiting = true;
                        OnPropertyChanged("Waiting");
                        _fc1Logger.Information(FC1LoggerForWhat.Error, $"Get data , erasemode={eraseMode}");
                        await _projectService.GetLocations(CurrentProject, eraseMode);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionManager.HandleException(ex, true);
                    Project.Instance = null;
                }
                finally
                {
                    Waiting = false;
                    OnPropertyChanged("Waiting");
                    OnPropertyChanged("CurrentProject");
                    // Runs after a cancel or an error as well.
                    CurrentFolder = CurrentProject.Root;
                    OnPropertyChanged("CurrentFolder");
                    OnPropertyChanged("IsFolderRoot");

                    InitFilters();
                }
            }

            _fc1Logger.End();
        }

        /// <summary>
        /// Re-runs the project comparison with the folder tree flattened by GetFlatFolderList and
        /// reloads locations with the user's eraseMode. It returns false when the project has no id
        /// or the dialog is cancelled, and true otherwise, including after an error handled in the
        /// catch. The finally block also runs on the cancel path, so past the id check the palette
        /// always goes back to the root and is refreshed.
        /// </summary>
        public override async Task<bool> RefreshProject()
        {
            if (string.IsNullOrEmpty(CurrentProject.Id))
            {
                return false;
            }

            OnPropertyChanged("Waiting");
            try
            {
                bool? eraseMode = false;
                Waiting = true;
                Dictionary<Guid, string> flatFolderList = new();
                GetFlatFolderList(CurrentProject.Root, flatFolderList);
                List<RefreshWarning> result = await _projectService.GetLocationsZoningNeedRefresh(CurrentProject, flatFolderList).ConfigureAwait(true);
                Waiting = false;
                if (result.Any())
                {
                    // Display a ask screen
                    RefreshWarningViewModel refreshWarningViewModel = IoC.Get<RefreshWarningViewModel>();
                    refreshWarningViewModel.DialogResult = null;
                    refreshWarningViewModel.Initialize(result);
                    IoC.Get<IWindowManager>().ShowDialogAsync(refreshWarningViewModel);
                    eraseMode = refreshWarningViewModel.DialogResult;
                }

                if (!eraseMode.HasValue)
                {
                    return false;
                }

                Waiting = true;
                OnPropertyChanged("Waiting");
                await _projectService.GetLocations(CurrentProject, eraseMode);
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
                Project.Instance = null;
            }
            finally
            {
                CurrentFolder = CurrentProject.Root;
                Waiting = false;
                OnPropertyChanged("Waiting");
                RefreshZoningDisplay();
            }

            return true;
        }

        /// <summary>
        /// Callback for AddLocationViewModel: raises CurrentFolder's change and reports success.
        /// </summary>
        private bool RefreshCurrentFolder()
        {
            OnPropertyChanged("CurrentFolder");
            return true;
        }

        /// <summary>
        /// Adds a folder or plans to CurrentFolder through the add-location dialog. When the active
        /// document's file has a .dwg extension it is offered as the current model; otherwise that
        /// option is off. On confirmation, the folder view creates one folder, and the plan view
        /// creates one plan per chosen file, awaited in turn. When the current model is selected,
        /// it is appended to that file list. A too-deep folder gets its own alert.
        /// </summary>
        public override async Task AddLocation()
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/AddLocation", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            AddLocationViewModel viewModel = IoC.Get<AddLocationViewModel>();
            viewModel.Project = CurrentProject;
            viewModel.Parent = CurrentFolder;
            viewModel.RefreshCurrentFolder = RefreshCurrentFolder;

            // Verify if we are in ascad file
            if (Application.DocumentManager.MdiActiveDocument != null)
            {
                string path = Application.DocumentManager.MdiActiveDocument.Database.Filename;
                // The extension test ignores letter case under the current culture.
                if (Path.GetExtension(path).Equals(".dwg", StringComparison.CurrentCultureIgnoreCase))
                {
                    viewModel.CanAddCurrentModel = true;
                    viewModel.PlansSelCurrent.Add(new FileInfo(path));
                    viewModel.CurrentModelName = Path.GetFileName(path);
                }
                else
                {
                    viewModel.CanAddCurrentModel = false;
                }
            }
            else
            {
                viewModel.CanAddCurrentModel = false;
            }

            try
            {
                // ShowDialog blocks until the dialog closes and returns true only on confirmation.
                if (viewModel.ShowDialog() == true)
                {
                    Waiting = true;
                    NotifyOfPropertyChange("Waiting");

                    if (viewModel.IsFolderView)
                    {
                        _folderService.CreateFolder(CurrentProject, CurrentFolder, viewModel.FolderName);
                    }
                    else
                    {
                        if (viewModel.CanAddCurrentModel && viewModel.IsCurrentModelSelected)
                        {
                            viewModel.PlansSel.Add(viewModel.PlansSelCurrent.First());
                        }

                        foreach (FileInfo fileInfo in viewModel.PlansSel)
                        {
                            string mimeType = GetMimeType(fileInfo.FullName);

                            await _planService.CreatePlanAsync(CurrentProject, CurrentFolder, fileInfo, mimeType);
                        }
                    }
                }
            }
            catch (FolderMaxDepthException)
            {
                AvertViewModel displayAlertViewModel = IoC.Get<AvertViewModel>();
                displayAlertViewModel.Title = _languagesService.GetString("folder.rso.max_depth.title");
                displayAlertViewModel.Message = _languagesService.GetString("folder.rso.max_depth.title");
                displayAlertViewModel.Description = _languagesService.GetString("folder.rso.max_depth.description");
                displayAlertViewModel.DisplayCancel = false;
                await IoC.Get<IWindowManager>().ShowDialogAsync(displayAlertViewModel);
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }
            finally
            {
                // Runs after success, cancel or error alike, so the palette re-reads the folder
                // each time.
                Waiting = false;
                NotifyOfPropertyChange("Waiting");

                OnPropertyChanged("CurrentFolder");
                TestAllChecked();
            }

            _fc1Logger.End();
        }

        /// <summary>
        /// Creates the plan only when the active document has a file name with a .dwg extension.
        /// With no active document or another extension nothing is created, and the palette is
        /// refreshed either way.
        /// </summary>
        public override async void AddCurrentFile()
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/AddCurrentFile", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            // The active drawing is added as a plan of the current folder, as AddLocation does for
            // a picked file.
            string path = Application.DocumentManager.MdiActiveDocument?.Database.Filename;
            try
            {
                if (!string.IsNullOrEmpty(path) && Path.GetExtension(path).Equals(".dwg", StringComparison.CurrentCultureIgnoreCase))
                {
                    await _planService.CreatePlanAsync(CurrentProject, CurrentFolder, new FileInfo(path), GetMimeType(path));
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, true);
            }

            OnPropertyChanged("CurrentFolder");
            TestAllChecked();
            _fc1Logger.End();
        }

        /// <summary>
        /// Refreshes the project's locations so the plan lookups see current data, then shows the
        /// zone and plan counts.
        /// </summary>
        public override void DisplayProjectZonesPlansCount()
        {
            _fc1Logger.Begin("BrowserPaletteViewModel/DisplayProjectZonesPlansCount", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
            _projectService.UpdateProjectLocations(CurrentProject);

            DisplayProjectZonesPlansCount(CurrentProject);
            _fc1Logger.End();
        }

        /// <summary>
        /// Shows, for each zoning in the project, how many zones it has and how many enabled plans
        /// exist for the master layer and for each secondary layer name. Column order follows the
        /// distinct exported layer names, and a zoning without a layer of a given name gets null.
        /// HasDiff flags a zoning where any count is below its zone count. With 5 zones, 5 master
        /// plans and 3 plans for layer E, LayerCount is [5, 3] and HasDiff is true.
        /// </summary>
        private void DisplayProjectZonesPlansCount(Project project)
        {
            List<Zoning> lstZonings = ChoiceOfLayersGetZonings(project, project.Root, project.Root.Locations.ToArray());
            List<string> layerNames = [];
            foreach (Zoning zoning in lstZonings)
            {
                foreach (SecondaryLayer layer in zoning.SecondaryLayers)
                {
                    layerNames.Add(layer.GetExportedName());
                }
            }

            layerNames = layerNames.Distinct().ToList();

            List<LayerCountList> layerCountList = [];
            foreach (Zoning zoning in lstZonings)
            {
                LayerCountList lcl = new() { ZoningId = zoning.Id, ZoningName = zoning.FolderArbo };
                lcl.ZoningCount = zoning.Zones.Count;

                int count = 0;
                lcl.LayerCount = new List<int?>();
                foreach (Zone zone in zoning.Zones)
                {
                    // Master plans carry their zone's id; disabled plans don't count.
                    Plan plan = _planService.GetPlanFromId(project.Root, zone.Id);
                    if (plan != null && plan.Enabled)
                    {
                        count++;
                    }
                }

                lcl.LayerCount.Add(count);
                foreach (string layer in layerNames)
                {
                    count = 0;
                    bool foundLayer = false;
                    foreach (SecondaryLayer zoningLayer in zoning.SecondaryLayers)
                    {
                        if (zoningLayer.GetExportedName() != layer)
                        {
                            continue;
                        }

                        foundLayer = true;
                        foreach (Zone z in zoning.Zones)
                        {
                            // A secondary layer's plans are found through the id computed from the
                            // layer and the zone.
                            Guid planId = _zoningService.ComputePlanIdFromLayer(zoningLayer, z);
                            Plan pl = _planService.GetPlanFromId(project.Root, planId);
                            if (pl != null && pl.Enabled)
                            {
                                count++;
                            }
                        }

                        // Only the first layer with this exported name is counted.
                        break;
                    }

                    if (foundLayer)
                    {
                        lcl.LayerCount.Add(count);
                    }
                    else
                    {
                        lcl.LayerCount.Add(null);
                    }
                }

                bool hasDiff = false;
                foreach (int? layerCount in lcl.LayerCount)
                {
                    // Null entries, for layers the zoning lacks, never set HasDiff.
                    if (layerCount.HasValue && layerCount.Value < lcl.ZoningCount)
                    {
                        hasDiff = true;
                    }
                }

                lcl.HasDiff = hasDiff;

                layerCountList.Add(lcl);
            }

            LayerCountViewModel viewModel = IoC.Get<LayerCountViewModel>();
            viewModel.Title = _languagesService.GetString("LayerCount.Title");
            viewModel.InitData(layerCountList, layerNames);
            viewModel.DialogResult = null;
            IoC.Get<IWindowManager>().ShowDialogAsync(viewModel);
        }
    }
}
