/*
 * Registers the plugin's AutoCAD commands and maps each one to a private handler. Most public
 * command methods pass their handler to CommandsManager.Run with a CommandContext, which adds
 * logging, the login and zoning checks, the document lock and the palette refresh. PublishCommand
 * and FReinitPalettes skip Run. The project and zoning commands first return early when the
 * context service holds no project with an id. Handlers read shared state from the login and
 * context services, and reach the browser palette through IoC or PaletteManager.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Caliburn.Micro;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Models;
using ZENVERO.CommonViews;
using ZENVERO.CommonViews.ViewModels;
using ZENVERO.CommonViews.ViewModels.Authentication;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;
using ElneRio.ViewModels.Palettes;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace ElneRio.Commands
{
    public class Commands
    {
        private readonly ILoginService _loginService;
        private readonly IZoningService _zoningService;
        private readonly IContextService _contextService;
        private readonly IFC1Logger _fc1Logger;
        private readonly IMultiLanguagesService _multiLanguagesService;

        /// <summary>
        /// Every service is resolved from the Caliburn.Micro container when the instance is
        /// created, so the container must already be configured before AutoCAD creates this object
        /// for an instance command.
        /// </summary>
        public Commands()
        {
            this._loginService = IoC.Get<ILoginService>();
            this._zoningService = IoC.Get<IZoningService>();
            this._contextService = IoC.Get<IContextService>();
            this._fc1Logger = IoC.Get<IFC1Logger>();
            this._multiLanguagesService = IoC.Get<IMultiLanguagesService>();
        }

        #region AUTHENTICATION

        [CommandMethod("Commands", "FLOGIN", CommandFlags.Modal)]
        public void LoginCommand()
        {
            // NoMeasure skips the zoning checks. Because Run also skips the palette refresh
            // whenever NoMeasure is set, Login refreshes the ribbon and palettes itself.
            CommandsManager.Run(Login, CommandContext.NoMeasure);
        }

        /// <summary>
        /// Acts as a toggle: with no active user it opens sign-in, otherwise sign-out. After each
        /// dialog call the current user is read again to decide whether to start or stop the
        /// recurring job and show or hide the palettes.
        /// </summary>
        private bool Login(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            if (this._loginService.CurrentUser == null || !this._loginService.CurrentUser.IsActive)
            {
                IoC.Get<IWindowManager>().ShowDialogAsync(IoC.Get<AuthenticateViewModel>());
                Plugin.UpdateRibbonTheme();

                // Only a user who is active at this point gets the recurring job, the palettes and
                // the project manager; otherwise only the ribbon theme has been updated.
                if (this._loginService.CurrentUser != null && this._loginService.CurrentUser.IsActive)
                {
                    Plugin.StartRecurringJob();
                    PaletteManager.Show();
                    Plugin.UpdateRibbonPalette(null);
                    IWindowManager windowManager = IoC.Get<IWindowManager>();
                    ProjectManagerViewModel projectManagerViewModel = IoC.Get<ProjectManagerViewModel>();
                    projectManagerViewModel.DialogResult = null;
                    windowManager.ShowDialogAsync(projectManagerViewModel);
                }
            }
            else
            {
                IoC.Get<IWindowManager>().ShowDialogAsync(IoC.Get<LogoutViewModel>());
                Plugin.UpdateRibbonTheme();

                // The job stops and the palettes close only if no active user remains after the
                // sign-out dialog.
                if (this._loginService.CurrentUser == null || !this._loginService.CurrentUser.IsActive)
                {
                    Plugin.StopRecuringJob();
                    PaletteManager.UnShow();
                }
            }

            // Always true; Run does not use the handler's result.
            return true;
        }

        #endregion AUTHENTICATION

        #region ABOUT/HELP

        [CommandMethod("Commands", "FHELP", CommandFlags.Modal)]
        public void HelpCommand()
        {
            CommandsManager.Run(Help, CommandContext.NoMeasure);
        }

        private bool Help(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            // The address comes from the language service, so it follows the current language's
            // resources. UseShellExecute hands it to the system's default handler instead of
            // starting it as an executable.
            Process.Start(new ProcessStartInfo(_multiLanguagesService.GetString("BelnovikOneHelpCenterUrl")) { UseShellExecute = true });

            return true;
        }

        [CommandMethod("Commands", "FAbout", CommandFlags.Modal)]
        public void AboutCommand()
        {
            CommandsManager.Run(About, CommandContext.NoMeasure);
        }

        private bool About(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            IoC.Get<IWindowManager>().ShowDialogAsync(IoC.Get<AboutViewModel>());

            return true;
        }

        #endregion ABOUT/HELP

        #region PUBLISH

        /// <summary>
        /// Registered with CommandFlags.Session, so it runs in the application context. It returns
        /// silently when no project is open, before any logging starts.
        /// </summary>
        [CommandMethod("Commands", "FPublish", CommandFlags.Session)]
        public void PublishCommand()
        {
            if (this._contextService.Project == null)
            {
                return;
            }

            // This command is not routed through Run, so it logs on its own.
            this._fc1Logger.Begin("FPublish", this._contextService.Project.Organization.Id, this._contextService.Project.Id, this._loginService.CurrentUser.FcUserId);

            // Without a signed-in user the message is shown and nothing is published, as Run does.
            if (string.IsNullOrEmpty(this._loginService.CurrentUser.AccessToken))
            {
                MessageBox.Show(IoC.Get<IMultiLanguagesService>().GetString("global.http_error.forbidden.title"), string.Empty, MessageBoxButton.OK, MessageBoxImage.Stop);
                this._fc1Logger.End();
                return;
            }

            Publish();

            this._fc1Logger.End();
        }

        /// <summary>
        /// Returns false and publishes nothing when the project root has no locations;
        /// PublishCommand does not look at the result either way.
        /// </summary>
        private bool Publish()
        {
            if (!this._contextService.Project.Root.Locations.Any())
            {
                return false;
            }

            IoC.Get<BrowserPaletteViewModel>().PublishAllProject();
          
            return true;
        }

        #endregion PUBLISH

        #region PALETTES

        [CommandMethod("Commands", "FPanels", CommandFlags.Modal)]
        public void PanelsCommand()
        {
            CommandsManager.Run(Panels, CommandContext.NoMeasure);
        }

        /// <summary>
        /// The palette set is toggled only for an active user, and Plugin.UpdateRibbonPalette then
        /// brings the ribbon in line with the new visibility.
        /// </summary>
        private bool Panels(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            if (this._loginService.CurrentUser != null && this._loginService.CurrentUser.IsActive)
            {
                if (PaletteManager.IsPaletteVisible())
                {
                    PaletteManager.UnShow();
                }
                else
                {
                    PaletteManager.Show();
                }

                Plugin.UpdateRibbonPalette(null);
            }

            return true;
        }

        #endregion PALETTES

        #region PROJECT

        [CommandMethod("Commands", "FSeeOnWeb", CommandFlags.Modal)]
        public void FSeeOnWebCommand()
        {
            CommandsManager.Run(FSeeOnWeb, CommandContext.NeedLogin);
        }

        /// <summary>
        /// Opens the project's web page, built from the organization and project ids. With no
        /// project or an empty id nothing is opened and the handler still returns true.
        /// </summary>
        private bool FSeeOnWeb(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            Project project = this._contextService.Project;
            IPluginContextService pluginContextService = IoC.Get<IPluginContextService>();

            if (project != null && !string.IsNullOrEmpty(project.Id))
            {
                Process.Start(new ProcessStartInfo(pluginContextService.GetProjectWebUrl(project.OrganizationId, project.Id)) { UseShellExecute = true });
            }

            return true;
        }

        [CommandMethod("Commands", "FRefreshProject", CommandFlags.Session)]
        public void FRefreshProjectCommand()
        {
            Project project = this._contextService.Project;

            if (project == null || string.IsNullOrEmpty(project.Id))
            {
                return;
            }

            // CloseAllProjectDwg runs here, outside Run and its document lock, before the refresh
            // handler is called.
            IoC.Get<BrowserPaletteViewModel>().CloseAllProjectDwg(project.Root, true);

            CommandsManager.Run(FRefreshProject, CommandContext.NeedLogin);
        }

        private bool FRefreshProject(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            // RefreshProjectThenRoot is async void, so it hands control back to Run at its first
            // await that has not yet completed. Run's palette update can then happen before the
            // refresh finishes, and exceptions thrown after that point do not reach Run's catch
            // block.
            RefreshProjectThenRoot(IoC.Get<BrowserPaletteViewModel>());

            return true;
        }

        /// <summary>
        /// The browser goes back to the root only once the refresh has reloaded the project.
        /// </summary>
        private static async void RefreshProjectThenRoot(BrowserPaletteViewModel model)
        {
            await model.RefreshProject();
            model.MoveInsideFolder(null);
        }

        #endregion PROJECT

        #region  ZONING

        [CommandMethod("Commands", "FProjectCount", CommandFlags.Session)]
        public void FProjectCountCommand()
        {
            Project project = this._contextService.Project;

            if (project == null || string.IsNullOrEmpty(project.Id))
            {
                return;
            }

            IoC.Get<BrowserPaletteViewModel>();

            CommandsManager.Run(FProjectCount, CommandContext.NeedLogin);
        }

        private bool FProjectCount(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            IoC.Get<BrowserPaletteViewModel>().DisplayProjectZonesPlansCount();

            return true;
        }

        [CommandMethod("Commands", "FBatchRename", CommandFlags.Session)]
        public void FBatchRenameCommand()
        {
            Project project = this._contextService.Project;

            if (project == null || string.IsNullOrEmpty(project.Id))
            {
                return;
            }

            IoC.Get<ViewModels.Palettes.BrowserPaletteViewModel>();

            // The private overload taking a Document matches Func<Document, bool>, so Run receives
            // that overload, and the logger records the name FBatchRenameCommand.
            CommandsManager.Run(FBatchRenameCommand, CommandContext.NeedLogin);
        }

        private bool FBatchRenameCommand(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            IoC.Get<ViewModels.Palettes.BrowserPaletteViewModel>().BatchRename();

            return true;
        }

        [CommandMethod("Commands", "FExportZonesList", CommandFlags.Session)]
        public void FExportZonesList()
        {
            Project project = this._contextService.Project;

            if (project == null || string.IsNullOrEmpty(project.Id))
            {
                return;
            }

            // As with FBatchRenameCommand, the overload with a Document parameter is the one
            // handed to Run and named in the log.
            CommandsManager.Run(FExportZonesList, CommandContext.NeedLogin);
        }

        private bool FExportZonesList(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            PaletteManager.GetBrowserModelInstance().ExportZonesList();

            return true;
        }

        [CommandMethod("Commands", "FSeeDocOnWeb", CommandFlags.Session)]
        public void FSeeDocOnWeb()
        {
            // There is no early project check here. The handler reads the project from the browser
            // palette rather than from the context service.
            CommandsManager.Run(FSeeDocOnWeb, CommandContext.NeedLogin);
        }

        private bool FSeeDocOnWeb(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            string folderName;

            ViewModels.Palettes.BrowserPaletteViewModel browserModel = PaletteManager.GetBrowserModelInstance();
            IFcDocumentService fcDocumentService = IoC.Get<IFcDocumentService>();
            IPluginContextService pluginContextService = IoC.Get<IPluginContextService>();

            Project project = browserModel.CurrentProject;

            if (project != null && !string.IsNullOrEmpty(project.Id))
            {
                folderName = "Plugin CAD zoning";

                // Task.Run moves the folder lookup onto the thread pool, and .Result blocks the
                // command until it completes, so the URL is known before the browser starts.
                FcDocument folder = System.Threading.Tasks.Task.Run(() => fcDocumentService.GetFolderByName(project, folderName, this._loginService.CurrentUser.AccessToken)).Result;

                // When a folder with that name exists, its page is opened using its Id as a
                // string. When the lookup returns null, the project's documents page opens
                // instead.
                Process.Start(new ProcessStartInfo(folder == null ? pluginContextService.GetProjectDocWebUrl(project.OrganizationId, project.Id) : pluginContextService.GetProjectDocFolderWebUrl(project.OrganizationId, project.Id, folder.Id.ToString())) { UseShellExecute = true });
            }

            return true;
        }

        #endregion  ZONING

        #region PRE RELEASE

        [CommandMethod("Commands", "FReinitPalettes", CommandFlags.Session)]
        public void FReinitPalettes()
        {
            // Called directly, so Run's logging, login check, document lock and exception handling
            // do not apply.
            PaletteManager.ReinitPaletts();
        }
        #endregion PRE RELEASE
    }
}
