/*
 * Project commands cover several tasks: opening a project from an id typed in a dialog, forcing
 * local plotting for the context's project, and a batch pass that rewrites zoning ids. The batch
 * pass reads ids from a text file and walks each project's folder tree recursively, patching
 * zoning drawing files on disk. Project.Instance is the shared state: OpenProjectById replaces it,
 * and the batch pass reuses it as a working container for each id. MigrateTo asks for an old and a
 * new id and hands both to the zoning service.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Caliburn.Micro;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.CommonViews.ViewModels.Generic;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Win32;
using ZENVERO.BusinessLogic.Utils.Models;
using Project = ZENVERO.Models.Models.Project;
using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Acad.Utils;

namespace ElneRio.Commands.Projects;

public class ProjectCommands
{
    #region Attributes

    private readonly IProjectService _projectService;
    private readonly IContextService _contextService;
    private readonly IZoningService _zoningService;
    private readonly IOrganizationService _organizationService;
    private readonly IMultiLanguagesService _multiLanguagesService;

    #endregion Attributes

    #region Constructors

    public ProjectCommands()
    {
        _projectService = IoC.Get<IProjectService>();
        _contextService = IoC.Get<IContextService>();
        _zoningService = IoC.Get<IZoningService>();
        _organizationService = IoC.Get<IOrganizationService>();
        _multiLanguagesService = IoC.Get<IMultiLanguagesService>();
    }

    #endregion Constructors

    #region Command Methods

    [CommandMethod("Project", "FPOPENPROJECTBYID", CommandFlags.Modal)]
    public void OpenProjectByIdCommand()
    {
        CommandsManager.Run(OpenProjectById, CommandContext.NoDocLock);
    }

    private bool OpenProjectById(Document document)
    {
        var viewmodel = IoC.Get<GetTextViewModel>();
        viewmodel.Title = _multiLanguagesService.GetString("commands.project.openbyid.title");
        viewmodel.NewText = _multiLanguagesService.GetString("commands.project.openbyid.text");
        IoC.Get<IWindowManager>().ShowDialogAsync(viewmodel);

        // DialogResult is nullable, so only an explicit true continues; a cancelled or closed
        // dialog falls through to return false.
        if (viewmodel.DialogResult == true)
        {
            // The pattern accepts a GUID with optional hyphens and optional surrounding braces or
            // parentheses, and anywhere in the text. For input "id
            // {0f8fad5b-d9cb-469f-a165-70867728950e} ok", match.Value is the braced GUID including
            // its braces, and that value is what gets looked up.
            var match = Regex.Match(viewmodel.NewText, "[{(]?[0-9A-Fa-f]{8}[-]?([0-9A-Fa-f]{4}[-]?){3}[0-9A-Fa-f]{12}[)}]?");
            if (match.Success)
            {
                var project = _projectService.GetProject(match.Value);
                if (project != null)
                {
                    // Task.Run(...).Result blocks the command until the organization check for the
                    // project's OrganizationId returns; a true result opens the project.
                    var forbidden = Task.Run(() => _organizationService.HasRightToOpen(project.OrganizationId)).Result;
                    if (forbidden)
                    {
                        Project.Instance = null;
                        Project.Instance = project;
                        return true;
                    }

                    // When the check fails, an error dialog is shown and execution falls through
                    // to return false. The worker also returns false on cancel, on text with no
                    // GUID, and on an unknown project.
                    var errorviewmodel = IoC.Get<ErrorViewModel>();
                    errorviewmodel.Title = _multiLanguagesService.GetString("global.http_error.forbidden.title");
                    errorviewmodel.Error = _multiLanguagesService.GetString("global.http_error.forbidden.title");
                    errorviewmodel.Init(false);
                    errorviewmodel.Description = _multiLanguagesService.GetString("commands.project.openbyid.forbidden");

                    IoC.Get<IWindowManager>().ShowDialogAsync(errorviewmodel);
                }
            }
        }
        
        return false;
    }

    [CommandMethod("Project", "FFORCELOCALPLOT", CommandFlags.Modal)]
    public void ForceLocalPlotCommand()
    {
        CommandsManager.Run(ForceLocalPlot, CommandContext.NoDocLock);
    }

    private bool ForceLocalPlot(Document document)
    {
        var project = _contextService.Project;
        _projectService.ForceLocalPlot(project);

        return true;
    }
    
    [CommandMethod("Project", "FFIXID", CommandFlags.Session | CommandFlags.NoHistory)]
    public void FixIdCommand()
    {
        // The method group resolves to the private FixIdCommand(Document) overload, the one that
        // matches the worker delegate.
        CommandsManager.Run(FixIdCommand, CommandContext.NoDocLock);
    }
    
    private bool FixIdCommand(Document document)
    {
        // The chosen text file is read as one project id per line.
        OpenFileDialog dialog = new OpenFileDialog()
        {
            Multiselect = false,
            ReadOnlyChecked = false,
            Title = "Fichier de liste des projets",
            CheckFileExists = true,
            Filter = "fichier texte|*.txt",
        };

        var result = dialog.ShowDialog();
        
        if(result != true)
            return false;

        var ids = File.ReadAllLines(dialog.FileName);
        foreach (var id in ids)
        {
            // Only empty lines are skipped; a line of spaces is still looked up as an id.
            if (string.IsNullOrEmpty(id))
                continue;
            
            Project project;
            project = _projectService.GetProject(id);
            if (project != null)
            {
                // Project.Instance must already be set. For each id, its root locations are
                // cleared and its Id is set to the line's id while locations load, then Id is
                // reset to an empty string. The recursive walk reads Project.Instance.Root, not
                // the fetched project.
                Project.Instance.Root.Locations.Clear();
                Project.Instance.Id = id;
                Task.Run(() => _projectService.GetLocations(project, false, false)).GetAwaiter().GetResult();
                
                var folder = Project.Instance.Root;
                FixFolderZoningId(Project.Instance, folder);
                Project.Instance.Id = "";
            }
        }
        
        return true;
    }

    /// <summary>
    /// Only child locations that are Folders are visited. A folder with no zoning is neither
    /// patched nor descended into, so its subfolders are skipped.
    /// </summary>
    private void FixFolderZoningId(Project project, Folder folder)
    {
        foreach (var location in folder.Locations)
        {
            var subFolder = location as Folder;
            if (subFolder != null)
            {
                var zoning = _zoningService.LoadWithoutOpen(project, subFolder);
                subFolder.Zoning = zoning;
                
                if (zoning != null)
                {
                    var draw = zoning.DrawingFile.FullName;
                    
                    // Database(false, true) creates an empty side database with no document, so
                    // the zoning drawing is edited without being opened in the editor.
                    using (var db = new Database(false, true))
                    {
                        // FileShare.ReadWrite lets the file be read even if another process has it
                        // open.
                        db.ReadDwgFile(draw, FileShare.ReadWrite, false, "");

                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            _zoningService.FixId(subFolder, zoning, db, tr);
                            tr.Commit();
                        }
                        
                        // The fixed drawing overwrites its own path in the newest DWG format. The
                        // zoning is then reloaded so subFolder.Zoning reflects the saved file
                        // before ZoningSave and the recursion.
                        db.SaveAs(draw, DwgVersion.Newest);
                        zoning = _zoningService.LoadWithoutOpen(project, subFolder);
                        subFolder.Zoning = zoning;
                    }
                    
                    _zoningService.ZoningSave(project, subFolder);
                    FixFolderZoningId(project, subFolder);
                }
            }
        }
    }

    /// <summary>
    /// The migration runs only if both dialogs return true. The worker returns true in every case,
    /// including when either dialog is cancelled.
    /// </summary>
    private bool MigrateTo(Document document)
    {
        var viewmodel1 = IoC.Get<GetTextViewModel>();
        viewmodel1.Title = "Migration Old project ID";
        viewmodel1.NewText = "Old project Id";
        IoC.Get<IWindowManager>().ShowDialogAsync(viewmodel1);

        if (viewmodel1.DialogResult == true)
        {
            var viewmodel2 = IoC.Get<GetTextViewModel>();
            viewmodel2.Title = "Migration new project ID";
            viewmodel2.NewText = "New project Id";
            IoC.Get<IWindowManager>().ShowDialogAsync(viewmodel2);

            if (viewmodel2.DialogResult == true)
            {
                _zoningService.MigrateTo(viewmodel1.NewText, viewmodel2.NewText);
            }
        }
        
        return true;
    }
    #endregion Command Methods
}
