/*
 * Provides AutoCAD commands for external references: opening every resolved xref drawing,
 * attaching PDF and image files chosen in a file dialog, aligning selected references by two pairs
 * of points, zooming to a reference and moving references back from the plan. Each public command
 * method passes a private handler and a CommandContext value to CommandsManager.Run. Each handler
 * does its work through the services resolved in the constructor and returns true to the runner.
 * The handlers share only those service references, and BackXrefs also reads the zoning of the
 * context service's current folder.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Caliburn.Micro;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.Utils;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Models;
using ZENVERO.Languages.Services.Interfaces;
using System.Collections.Generic;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ElneRio.Commands.Tools
{
    public class ExternalReferenceCommands
    {
        private readonly IExternalReferenceService _externalReferenceService;
        private readonly IMultiLanguagesService _multiLanguagesService;
        private readonly IDrawingService _drawingService;
        private readonly IContextService _contextService;

        /// <summary>
        /// AutoCAD creates an instance of this class to run its instance command methods, and the
        /// services are taken from the Caliburn.Micro container at that moment, so the container
        /// has to be set up before any of these commands runs.
        /// </summary>
        public ExternalReferenceCommands()
        {
            _externalReferenceService = IoC.Get<IExternalReferenceService>();
            _multiLanguagesService = IoC.Get<IMultiLanguagesService>();
            _drawingService = IoC.Get<IDrawingService>();
            _contextService = IoC.Get<IContextService>();
        }

        /// <summary>
        /// Commande d'ouverture des dessins attachés
        /// </summary>
        [CommandMethod("ExternalReference", "FEOPENXREFS", CommandFlags.Session)]
        public void OpenXrefCommand()
        {
            // The Session flag runs the handler in application context, which AutoCAD needs when a
            // command opens other drawings.
            CommandsManager.Run(OpenXref, CommandContext.OpenDocument);
        }

        private bool OpenXref(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            // Node 0 of the host graph is the current drawing itself, so the loop starts at index
            // 1 and a graph with only that node opens nothing.
            var xrefGraph = document.Database.GetHostDwgXrefGraph(true);
            if (xrefGraph.NumNodes - 1 > 0)
            {
                for (int i = 1; i < xrefGraph.NumNodes; i++)
                {
                    var node = xrefGraph.GetXrefNode(i);
                    // Only resolved nodes have a loaded database whose file name can be given to
                    // the drawing service; unresolved or unloaded references are skipped without
                    // any message.
                    if (node.XrefStatus.Equals(XrefStatus.Resolved))
                    {
                        _drawingService.OpenDwg(node.Database.Filename, false);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Commande d'attachement des images et plans PDF
        /// </summary>
        [CommandMethod("ExternalReference", "FEEASYATTACH", CommandFlags.Session)]
        public void EasyAttachCommand()
        {
            CommandsManager.Run(EasyAttach, CommandContext.OpenDocument);
        }

        private bool EasyAttach(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            // The filter follows the description|pattern format: a localized description, then a
            // fixed list of PDF and raster extensions. Multiselect lets FileNames hold several
            // paths.
            var ofd = new Microsoft.Win32.OpenFileDialog
            {
                Title = _multiLanguagesService.GetString("SelectPdfImagesTitle"),
                Filter = _multiLanguagesService.GetString("SelectPdfImagesFilter") + @"|*.pdf;*.bmp;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.gif",
                RestoreDirectory = true,
                Multiselect = true
            };

            // ShowDialog returns a nullable bool, so comparing with true treats both cancel and
            // null as doing nothing; the handler still reports success.
            if (ofd.ShowDialog() == true)
            {
                _externalReferenceService.EasyAttach(document.Database, ofd.FileNames);
            }
            return true;
        }


        /// <summary>
        /// Commande d'alignement de xrefs
        /// </summary>
        [CommandMethod("ExternalReference", "FEALIGN", CommandFlags.UsePickSet)]
        public void AlignCommand()
        {
            CommandsManager.Run(Align, CommandContext.OpenDocument);
        }

        private bool Align(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            Editor ed = document.Editor;
            var xrefs = new List<ObjectId>();

            // UsePickSet lets SelectImplied see objects selected before the command started; with
            // no such selection the list stays empty and is still passed to the service.
            PromptSelectionResult selected = ed.SelectImplied();

            if (selected.Status == PromptStatus.OK)
            {
                foreach (var id in selected.Value.GetObjectIds())
                {
                    xrefs.Add(id);
                }
            }

            // A first pair of points is picked, then a second pair, and Align receives them in
            // that order; if either pair is two equal points, nothing is aligned. These prompts
            // use the active document's editor, not the handler's document.
            EditorUtils.GetPairOfPoint(Application.DocumentManager.MdiActiveDocument.Editor, out Point3d pt1, out Point3d pt2);
            if (pt1 != pt2)
            {
                EditorUtils.GetPairOfPoint(Application.DocumentManager.MdiActiveDocument.Editor, out Point3d npt1, out Point3d npt2);
                if (npt1 != npt2)
                {
                    _externalReferenceService.Align(document.Database, xrefs, pt1, pt2, npt1, npt2);
                }
            }

            return true;
        }

        /// <summary>
        /// Commande de zoom d'une xref
        /// </summary>
        [CommandMethod("ExternalReference", "FEZOOMXREF", CommandFlags.Modal)]
        public void ZoomXrefCommand()
        {
            CommandsManager.Run(ZoomXref, CommandContext.None);
        }

        private bool ZoomXref(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            _externalReferenceService.ZoomXref(document, document.Database);
            return true;
        }

        /// <summary>
        /// Commande d'éloignement des xref du plan
        /// </summary>
        [CommandMethod("ExternalReference", "FEBACKXREFS", CommandFlags.Modal)]
        public void BackXrefsCommand()
        {
            CommandsManager.Run(BackXrefs, CommandContext.PaletteBrowserInstance);
        }

        private bool BackXrefs(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            // The zoning is read from the context service's current folder at the moment the
            // command runs.
            _externalReferenceService.BackXrefs(document.Database, _contextService.CurrentFolder.Zoning);
            return true;
        }
    }
}
