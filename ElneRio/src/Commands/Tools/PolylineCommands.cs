/*
 * Registers AutoCAD commands that draw, cut, merge and edit polylines in a project drawing. Each
 * public CommandMethod entry hands a private worker to CommandsManager.Run, every one gated by
 * CommandContext.IsInProject. Each worker takes the active Document and returns a bool. The add
 * and cut workers first run the native PLINE or RECTANGLE command through Editor.Command, then
 * pass the database to IPolylineService. Merge and RemoveVertex first gather input, from the pick
 * set or from vertex prompts, and then hand the geometry work to the same service.
 */
using System;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AdskPolyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using AdskLine = Autodesk.AutoCAD.DatabaseServices.Line;
using AdskCircle = Autodesk.AutoCAD.DatabaseServices.Circle;
using AdskArc = Autodesk.AutoCAD.DatabaseServices.Arc;
using AdskTransaction = Autodesk.AutoCAD.DatabaseServices.Transaction;

using Caliburn.Micro;

using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.BusinessLogic.Services;
using ZENVERO.Acad.Utils;
using ZENVERO.BusinessLogic.Utils.Models;
using ZENVERO.Languages.Services.Interfaces;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace ElneRio.Commands.Tools
{
    public class PolylineCommands
    {
        private readonly IMultiLanguagesService _multiLanguagesService;
        private readonly IPolylineService _polylineService;

        public PolylineCommands()
        {
            _polylineService = IoC.Get<IPolylineService>();
            _multiLanguagesService = IoC.Get<IMultiLanguagesService>();
        }

        private bool AddPolyline(Document document)
        {
            // Editor.Command runs PLINE synchronously, so the service call happens only after the
            // user ends the command; the _. prefix calls the built-in English command name.
            document.Editor.Command("_.PLINE");
            _polylineService.AddPolyline(document.Database);
            // Returns true whatever the user did during PLINE.
            return true;
        }

        [CommandMethod("Polyline", "FPAPOLYLINE", CommandFlags.Modal)]
        public void AddPolylineCommand()
        {
            CommandsManager.Run(AddPolyline, CommandContext.IsInProject);
        }

        private bool AddRectangle(Document document)
        {
            // Same flow as AddPolyline with RECTANGLE, which also produces a polyline, so the same
            // service method is used.
            document.Editor.Command("_.RECTANGLE");
            _polylineService.AddPolyline(document.Database);
            return true;
        }

        [CommandMethod("Polyline", "FPARECTANGLE", CommandFlags.Modal)]
        public void AddRectangleCommand()
        {
            CommandsManager.Run(AddRectangle, CommandContext.IsInProject);
        }

        private bool CutPolyline(Document document)
        {
            document.Editor.Command("_.PLINE");
            // The cut workers mirror the add ones, calling CutPolyline instead of AddPolyline.
            _polylineService.CutPolyline(document.Database);
            return true;
        }

        [CommandMethod("Polyline", "FPCPOLYLINE", CommandFlags.Modal)]
        public void CutPolylineCommand()
        {
            CommandsManager.Run(CutPolyline, CommandContext.IsInProject);
        }

        private bool CutRectangle(Document document)
        {
            document.Editor.Command("_.RECTANGLE");
            _polylineService.CutPolyline(document.Database);
            return true;
        }

        [CommandMethod("Polyline", "FPCRECTANGLE", CommandFlags.Modal)]
        public void CutRectangleCommand()
        {
            CommandsManager.Run(CutRectangle, CommandContext.IsInProject);
        }

        private bool Merge(Document document)
        {
            Editor editor = document.Editor;
            var listPolylines = new List<AdskPolyline>();

            // SelectImplied reads the selection made before the command started, which FPMERGE
            // allows through UsePickSet. With no preselection the status is not OK and the worker
            // returns false.
            PromptSelectionResult selectResult = editor.SelectImplied();

            if (selectResult.Status != PromptStatus.OK) return false;

            try
            {
                using (AdskTransaction transaction = document.Database.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in selectResult.Value.GetObjectIds())
                    {
                        // Non-polylines give null from the as cast and are skipped; selecting
                        // three polylines and a line collects three.
                        var polyline = transaction.GetObject(id, OpenMode.ForWrite) as AdskPolyline;

                        if (polyline != null)
                        {
                            // The flattened result, not the opened polyline, is what goes to
                            // Merge.
                            listPolylines.Add(_polylineService.Flatten(polyline));
                        }
                    }

                    // An empty list skips Merge but the transaction is still committed.
                    if (listPolylines.Count > 0)
                    {
                        _polylineService.Merge(document.Database, transaction, listPolylines);
                    }

                    // Commit is reached only if nothing threw; an AutoCAD exception disposes the
                    // transaction uncommitted, discarding its changes.
                    transaction.Commit();
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // Only AutoCAD runtime exceptions are caught and shown; the worker still returns
                // true afterwards.
                MessageBox.Show(_multiLanguagesService.GetString("AnErrorOccured") + Environment.NewLine + ex.Message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return true;
        }

        [CommandMethod("Polyline", "FPMERGE", CommandFlags.UsePickSet)]
        public void MergeCommand()
        {
            CommandsManager.Run(Merge, CommandContext.IsInProject);
        }


        private bool RemoveVertex(Document document)
        {
            Editor editor = document.Editor;
            // The first vertex prompt gets ObjectId.Null and the second gets the first pick's
            // ObjectId. A null result from either prompt ends the worker with true and no change.
            PromptEntityResult result = EditorUtils.GetPolylineVertex(editor, ObjectId.Null);
            
            if (result == null) return true;

            PromptEntityResult result1 = EditorUtils.GetPolylineVertex(editor, result.ObjectId);

            if (result1 == null) return true;

            _polylineService.RemoveVertex(document.Database, editor, result, result1);

            return true;
        }

        [CommandMethod("Polyline", "FPREMOVEVERTEX", CommandFlags.UsePickSet)]
        public void RemoveVertexCommand()
        {
            CommandsManager.Run(RemoveVertex, CommandContext.IsInProject);
        }
    }
}
