/*
 * Provides zoning utility commands: selecting zoning polylines and texts in model space, importing
 * a Revit JSON export into the current folder's zoning, a Revit import variant for xref cleanup,
 * and an import from a folder chosen on disk. The selection commands give SetImpliedSelection a
 * callback that receives a database, a transaction and an id collection to fill from model space.
 * Both Revit commands follow the same order: take the browser palette's current folder, choose a
 * JSON file, prompt for a level and then a sector name, and call the import service. Only the
 * zoning import reports errors, through a dialog and, in one case, a level list on the command
 * line.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Caliburn.Micro;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.Utils;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Models;
using ZENVERO.CommonViews.ViewModels.Generic;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;
using BELNOVIK.Switch.Utils.Extensions;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;

namespace ElneRio.Commands.Zoning
{
    public class ZoningToolsCommands
    {
        private readonly IMultiLanguagesService _multiLanguagesService;
        private readonly IImportRevitService _importRevitService;
        private readonly IImportClassiqService _importClassiqService;
        private readonly IContextService _contextService;
        private readonly IFC1Logger _fc1Logger;

        public ZoningToolsCommands()
        {
            _multiLanguagesService = IoC.Get<IMultiLanguagesService>();
            _importRevitService = IoC.Get<IImportRevitService>();
            _importClassiqService = IoC.Get<IImportClassiqService>();
            _contextService = IoC.Get<IContextService>();
            _fc1Logger = IoC.Get<IFC1Logger>();
        }

        [CommandMethod("ZoningTools", "FZSELECT", CommandFlags.Modal)]
        public void SelectPluginEntitiesCommand()
        {
            CommandsManager.Run(SelectPluginEntities, CommandContext.PaletteBrowserInstance);
        }

        private bool SelectPluginEntities(Document document)
        {
            return document.SetImpliedSelection(SelectObjectsForZoning);
        }

        /// <summary>
        /// Each model space entity is opened twice, once cast to Polyline and once to MText; at
        /// most one cast succeeds. The entity is kept only when its layer is ZONING in any letter
        /// case, so zoning and Zoning also match. Lightweight polylines and MText are the only
        /// types collected, so other curve or text types on that layer are left out.
        /// </summary>
        private static bool SelectObjectsForZoning(Database database, Transaction transaction, ObjectIdCollection idsCollection)
        {
            var blockModel = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead);
            foreach (var objId in blockModel)
            {
                // Objects are only read, so objects on locked layers are selected too.
                var polyline = transaction.GetObject(objId, OpenMode.ForRead, false) as Polyline;
                var mText = transaction.GetObject(objId, OpenMode.ForRead, false) as MText;
                if (polyline != null && string.Equals(polyline.Layer, "ZONING", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    idsCollection.Add(polyline.ObjectId);
                }
                else if (mText != null && string.Equals(mText.Layer, "ZONING", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    idsCollection.Add(mText.ObjectId);
                }
            }

            // Returns true even when no entity matched, leaving the collection empty.
            return true;
        }
        
        [CommandMethod("ZoningTools", "FZTEXTSELECT", CommandFlags.Modal)]
        public void SelectPluginTextsCommand()
        {
            CommandsManager.Run(SelectPluginTexts, CommandContext.PaletteBrowserInstance);
        }

        private bool SelectPluginTexts(Document document)
        {
            return document.SetImpliedSelection(SelectTextsForZoning);
        }

        /// <summary>
        /// Runs the same model space scan as SelectObjectsForZoning but collects only MText on the
        /// ZONING layer, in any letter case.
        /// </summary>
        private bool SelectTextsForZoning(Database database, Transaction transaction, ObjectIdCollection idsCollection)
        {
            var blockModel = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead);
            foreach (var objId in blockModel)
            {
                var mText = transaction.GetObject(objId, OpenMode.ForRead, false) as MText;
                if (mText != null && string.Equals(mText.Layer, "ZONING", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    idsCollection.Add(mText.ObjectId);
                }
            }
            return true;
        }

        private string GetRevitFileName()
        {
            var dialog = new OpenFileDialog
            {
                Title = _multiLanguagesService.GetString("ImportRevitJsonChoiceTitle"),
                Filter = _multiLanguagesService.GetString("ImportRevitJsonChoiceFilter"),
                RestoreDirectory = true,
                Multiselect = false
            };

            if (dialog.ShowDialog() == true)
            {
                return dialog.FileName;
            }

            // An empty string means the dialog was cancelled; both callers test the result with
            // IsNullOrEmpty.
            return "";
        }

        [CommandMethod("ZoningTools", "FZImportRevit", CommandFlags.DocExclusiveLock)]
        public void ImportRevitCommand()
        {
            CommandsManager.Run(ImportRevitSub, CommandContext.PaletteBrowserInstance | CommandContext.LightActivateSeed);
        }

        private bool ImportRevitSub(Document document)
        {
            // The folder is taken from the browser palette's model, not from the context service;
            // if there is no current folder, the import stops before any prompt.
            Folder folder = PaletteManager.GetBrowserModelInstance().CurrentFolder;

            if (folder is null)
                return false;

            ZENVERO.Models.Models.Zoning zoning = folder.Zoning;

            var filename = GetRevitFileName();
            if (string.IsNullOrEmpty(filename))
                return false;

            // The level is asked for first and then the sector, and both prompts appear only after
            // a file was chosen.
            var levelName = GetLevelName(document);
            var sectorName = GetSectorName(document, folder.Name);

            // The service returns a list of errors, and an empty list means nothing is shown to
            // the user.
            var errors = _importRevitService.ImportRevit(document, filename, levelName, sectorName, zoning);
            if (errors.Any())
            {
                DisplayImportErrors(errors, document, filename);
            }

            return true;
        }

        private void DisplayImportErrors(List<RevitImportError> errors, Document document, string jsonFileName)
        {
            var dialog = IoC.Get<AvertViewModel>();
            dialog.Title = _multiLanguagesService.GetString("ImportRevitErrorTitle");
            dialog.Message = _multiLanguagesService.GetString("ImportRevitErrorMessage");
            var errorMsg = "";
            foreach (var err in errors)
            {
                // Each error number selects its own localized text; for example, NumError 3 reads
                // the key ImportRevitError3. A non-empty Param fills that text's {0} placeholder,
                // and an empty one leaves the text unformatted.
                var languageKey = string.Format("ImportRevitError{0}", err.NumError);
                var dialogMsg = _multiLanguagesService.GetString(languageKey);
                if (!string.IsNullOrEmpty(err.Param))
                {
                    dialogMsg = string.Format(dialogMsg, err.Param);
                }
                errorMsg += dialogMsg + System.Environment.NewLine;
            }

            dialog.Description = errorMsg;
            // The dialog is not awaited, so the command-line output below is written while the
            // dialog is still open.
            IoC.Get<IWindowManager>().ShowDialogAsync(dialog);

            // Count is checked first, so FirstOrDefault cannot return null here. When the single
            // error is number 1, the level names returned by ScanJson are written to the command
            // line one per line, after that error's text.
            if (errors.Count == 1 && errors.FirstOrDefault().NumError == 1)
            {
                var lvls = _importRevitService.ScanJson(jsonFileName);
                var languageKey = string.Format("ImportRevitError{0}", 1);
                var dialogMsg = _multiLanguagesService.GetString(languageKey);
                document.Editor.WriteMessage(dialogMsg + System.Environment.NewLine);
                foreach (var lvl in lvls)
                {
                    document.Editor.WriteMessage(lvl + System.Environment.NewLine);
                }
            }
        }

        [CommandMethod("ZoningTools", "FZImportRevitCleanXRef", CommandFlags.DocExclusiveLock)]
        public void ImportRevitCleanXRefCommand()
        {
            CommandsManager.Run(ImportRevitClean, CommandContext.None);
        }

        private bool ImportRevitClean(Document document)
        {
            Folder folder = PaletteManager.GetBrowserModelInstance().CurrentFolder;

            if (folder is null)
                return false;

            var filename = GetRevitFileName();
            if (string.IsNullOrEmpty(filename))
                return false;

            var levelName = GetLevelName(document);
            var sectorName = GetSectorName(document, folder.Name);

            // Unlike ImportRevitSub, this passes no zoning and ignores any result; the folder is
            // used only for its name as the default sector.
            _importRevitService.ImportRevitCleanXRef(document, filename, levelName, sectorName);
            return true;
        }

        private string GetLevelName(Document document)
        {
            var txt = _multiLanguagesService.GetString("ImportRevitLevelChoice");
            return document.Editor.GetString(txt, true);
        }

        private string GetSectorName(Document document, string defaut)
        {
            var txt = _multiLanguagesService.GetString("ImportRevitSectorChoice");
            // The default is placed into the prompt's {0} placeholder. For example, with a folder
            // named B2, an empty answer returns B2 unchanged.
            txt = string.Format(txt, defaut);
            var res = document.Editor.GetString(txt, true);

            if (string.IsNullOrEmpty(res))
            {
                res = defaut;
            }

            return res;
        }

        #region classique
        /// <summary>
        /// Import from classic sub folders
        /// </summary>
        [CommandMethod("ZoningTools", "FPIMPORTFROMCLASSIC", CommandFlags.Session)]
        public void ImportClassique()
        {
            // Runs directly rather than through CommandsManager, and returns without a message
            // when there is no project or its Id is empty.
            Project? project = _contextService.Project;
            if (project == null || string.IsNullOrEmpty(project.Id))
                return;

            string selectedPath = ImportClassiqueSelectFolder();
            // The folder helper returns null on cancel, while GetRevitFileName returns an empty
            // string, so this null check is what skips the import.
            if (selectedPath != null)
            {
                _importClassiqService.Import(selectedPath);
            }
        }

        private string ImportClassiqueSelectFolder()
        {
            // The title is fixed text rather than a localized string, and only one folder can be
            // chosen.
            var openFolderDialog = new OpenFolderDialog
            {
                Multiselect = false,
                Title = "Select Classiq zoning folder (parent of 'BELNOVIK Worksheets')"
            };

            if (openFolderDialog.ShowDialog() != true)
                return null;

            return openFolderDialog.FolderName;
        }
        #endregion
    }
}
