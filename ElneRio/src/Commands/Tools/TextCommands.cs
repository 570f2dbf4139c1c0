/*
 * Registers AutoCAD text commands that copy MText with an incrementing value, merge, align,
 * center, size, generate and import texts. Each one goes through CommandsManager.Run with a gate
 * such as IsInProject, CurrentFolderCanEdit, ProjectCanEdit or ZoningHandleSelectedFolder. Workers
 * take the active Document and collect entities through EditorUtils prompts. They hand the
 * database work to ITextService and return true, except when Copy finds no text. AutomaticTexts
 * and AutoSize read the current folder's Zoning from IContextService. Picked points are converted
 * between UCS and WCS only in SetNewTextLocation.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using Caliburn.Micro;

using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.Utils;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Models;
using ZENVERO.CommonViews.ViewModels.Generic;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;

namespace ElneRio.Commands.Tools
{
    public class TextCommands
    {
        private readonly IMultiLanguagesService _multiLanguagesService;
        private readonly ITextService _textService;
        private readonly IContextService _contextService;

        public TextCommands()
        {
            _multiLanguagesService = IoC.Get<IMultiLanguagesService>();
            _textService = IoC.Get<ITextService>();
            _contextService = IoC.Get<IContextService>();
        }

        /// <summary>
        /// The transaction is used only to read the source MText and seed the counter. After
        /// disposal, a copy of mText taken inside it is used for its location and as the template
        /// for new text.
        /// </summary>
        private bool Copy(Document document)
        {
            Database db = document.Database;
            Editor ed = document.Editor;

            AutoIncrementText autoIncrementText;
            MText mText;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                mText = EditorUtils.GetEntity(tr, ed, _multiLanguagesService.GetString("commands.select.text_to_copy"), new[] { typeof(MText) }) as MText;

                // Returning inside the using still disposes the transaction, and nothing is
                // committed.
                if (mText == null) return false;

                // The clone is not tied to the transaction, which is what lets the loop below keep
                // reading it.
                mText = (MText)mText.Clone();

                // The counter is built while the transaction is open because it needs both the
                // database and the transaction.
                autoIncrementText = new AutoIncrementText(db, tr, mText.Text);
            }

            // Each pass places one text; cancelling the point prompt is the only way out, and it
            // returns true.
            while (true)
            {
                string newText = autoIncrementText.GetNextText();

                Point3d? point3d = SetNewTextLocation(ed, mText);

                if (point3d == null) return true;

                // Each new text uses the clone as its template at the picked WCS point;
                // UpdateScreen shows it before the next prompt.
                _textService.CreateMtext(db, mText, point3d.Value, newText);
                ed.UpdateScreen();
            }
        }

        [CommandMethod("Text", "FTCOPY", CommandFlags.Modal)]
        public void CopyCommand()
        {
            CommandsManager.Run(Copy, CommandContext.IsInProject);
        }

        private bool Merge(Document document)
        {
            Database db = document.Database;
            Editor editor = document.Editor;

            // Both MText and DBText are accepted; a null or empty result skips the merge.
            List<ObjectId> ids = EditorUtils.GetMultipleElementId(db, editor, _multiLanguagesService.GetString("commands.select.text_to_merge"), new[] { typeof(MText), typeof(DBText) });

            if (ids != null && ids.Any())
            {
                _textService.Merge(db, ids);
            }

            return true;
        }

        [CommandMethod("Text", "FTMERGE", CommandFlags.Modal)]
        public void MergeCommand()
        {
            CommandsManager.Run(Merge, CommandContext.IsInProject);
        }

        /// <summary>
        /// Prompts with a rubber band from the source text's location, given to the prompt in UCS.
        /// The picked point comes back in UCS and is transformed to WCS before use.
        /// </summary>
        private Point3d? SetNewTextLocation(Editor editor, MText src)
        {
            // With AllowNone false, Enter does not yield a point. Any status other than OK returns
            // null, which ends the loop in Copy.
            var ppo = new PromptPointOptions(_multiLanguagesService.GetString("commands.select.point"))
            {
                AllowArbitraryInput = false,
                AllowNone = false,
                UseBasePoint = true,
                BasePoint = src.Location.TransformBy(editor.CurrentUserCoordinateSystem.Inverse())
            };

            PromptPointResult ppr = editor.GetPoint(ppo);
            if (ppr.Status != PromptStatus.OK) return null;

            return ppr.Value.TransformBy(editor.CurrentUserCoordinateSystem);
        }

        private bool XAlign(Document document)
        {
            Editor editor = document.Editor;
            Database db = document.Database;

            // The inverse UCS matrix is passed to Align; the true flag here versus false in YAlign
            // is the only difference between the two commands.
            Matrix3d matrix3d = editor.CurrentUserCoordinateSystem.Inverse();

            var ids = EditorUtils.GetMultipleElementId(db, editor, _multiLanguagesService.GetString("commands.select.entities_to_align"), new[] { typeof(MText) });

            // Only null is checked, so an empty list still reaches Align, unlike Merge, which also
            // requires Any.
            if (ids != null)
            {
                _textService.Align(db, ids, matrix3d, true);
            }

            return true;
        }

        [CommandMethod("Text", "FTXALIGN", CommandFlags.Modal)]
        public void XAlignCommand()
        {
            CommandsManager.Run(XAlign, CommandContext.IsInProject);
        }

        private bool YAlign(Document document)
        {
            Editor editor = document.Editor;
            Database db = document.Database;
            Matrix3d matrix3d = editor.CurrentUserCoordinateSystem.Inverse();

            var ids = EditorUtils.GetMultipleElementId(db, editor, _multiLanguagesService.GetString("commands.select.entities_to_align"), new[] { typeof(MText) });
            
            if (ids != null)
            {
                _textService.Align(db, ids, matrix3d, false);
            }

            return true;
        }

        [CommandMethod("Text", "FTYALIGN", CommandFlags.Modal)]
        public void YAlignCommand()
        {
            CommandsManager.Run(YAlign, CommandContext.IsInProject);
        }

        [CommandMethod("Text", "FTAUTOMATICTEXTS", CommandFlags.UsePickSet)]
        public void AutomaticTextsCommands()
        {
            // This command is gated on the current folder being editable rather than only on being
            // in a project.
            CommandsManager.Run(AutomaticTexts, CommandContext.CurrentFolderCanEdit);
        }

        private bool AutomaticTexts(Document document)
        {
            // The dialog is prefilled with a localized title and default name, and the name
            // entered is what the service receives.
            var view = IoC.Get<GetTextViewModel>();
            view.Title = _multiLanguagesService.GetString("commands.automatic_texts.zone_name");
            view.NewText = _multiLanguagesService.GetString("commands.automatic_texts.default_name");

            IoC.Get<IWindowManager>().ShowDialogAsync(view);

            // Only an explicit true result runs the service, using the current folder's Zoning and
            // the entered text.
            if (view.DialogResult == true)
            {
                _textService.AutomaticTexts(_contextService.CurrentFolder.Zoning, document.Database, view.NewText);
            }

            return true;
        }

        [CommandMethod("Text", "FTGETTEXTS", CommandFlags.Modal)]
        public void GetTextsCommand()
        {
            CommandsManager.Run(GetTexts, CommandContext.CurrentFolderCanEdit);
        }

        private bool GetTexts(Document document)
        {
            Database db = document.Database;
            Editor editor = document.Editor;

            PromptNestedEntityResult nestedEntityResult = EditorUtils.GetNestedElement(db, editor, _multiLanguagesService.GetString("commands.select.text"), new[] { typeof(MText), typeof(DBText) });

            if (nestedEntityResult != null)
            {
                // A text picked directly in the drawing has no containers and is ignored;
                // otherwise the last container is passed as the block reference.
                var containerIds = nestedEntityResult.GetContainers();

                if (containerIds.Count() > 0)
                {
                    var blockRefId = containerIds.Last();
                    // The nested entity's Transform maps it from its block's space into the
                    // drawing for the import.
                    _textService.ImportTextFromXref(db, nestedEntityResult.ObjectId, nestedEntityResult.Transform, blockRefId);
                }
            }

            return true;
        }

        [CommandMethod("Text", "FTCENTER", CommandFlags.UsePickSet)]
        public void CenterCommand()
        {
            CommandsManager.Run(Center, CommandContext.ProjectCanEdit);
        }

        private bool Center(Document document)
        {
            Editor editor = document.Editor;
            Database db = document.Database;
            // UsePickSet on FTCENTER lets a preselection made before the command reach
            // GetSelectedIds.
            var ids = EditorUtils.GetSelectedIds(editor);
            _textService.AutoCenter(db, ids);
            return true;
        }

        [CommandMethod("Text", "FTAUTOMERGE", CommandFlags.Modal)]
        public void AutoMergeCommand()
        {
            CommandsManager.Run(AutoMerge, CommandContext.ProjectCanEdit);
        }

        private bool AutoMerge(Document document)
        {
            Database db = document.Database;
            // No selection is taken; the service works on the whole database.
            _textService.AutoMerge(db);
            return true;
        }

        [CommandMethod("Text", "FTAUTOSIZE", CommandFlags.Modal)]
        public void AutoSizeCommand()
        {
            CommandsManager.Run(AutoSize, CommandContext.ZoningHandleSelectedFolder);
        }

        private bool AutoSize(Document document)
        {
            Database db = document.Database;
            ZENVERO.Models.Models.Zoning zoning = _contextService.CurrentFolder.Zoning;
            // The current folder's Zoning and the literal 1 are passed to AutoSize unchanged.
            _textService.AutoSize(zoning, db, 1);
            return true;
        }

        [CommandMethod("Text", "FTEXTRACTTEXT", CommandFlags.Modal)]
        public void ExtractTextCommand()
        {
            // This method group resolves to the private overload that takes a Document, not to
            // this parameterless command method.
            CommandsManager.Run(ExtractTextCommand, CommandContext.CurrentFolderCanEdit);
        }

        private bool ExtractTextCommand(Document document)
        {
            Database db = document.Database;
            Editor editor = document.Editor;

            PromptNestedEntityResult nestedEntityResult = EditorUtils.GetNestedElement(db, editor, _multiLanguagesService.GetString("commands.select.text"), new[] { typeof(MText), typeof(DBText) });

            // Unlike GetTexts, containers are not examined here; only the entity id and its
            // Transform go to CopyTextFromXref.
            if (nestedEntityResult == null) return true;

            _textService.CopyTextFromXref(db, nestedEntityResult.ObjectId, nestedEntityResult.Transform);
            return true;
        }
    }
}
