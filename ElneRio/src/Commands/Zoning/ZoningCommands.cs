/*
 * Implements the zoning commands: creating a zone from a picked MText, outline and islands,
 * numbering zones, resetting the zoning, placing the UCS from two points, detecting drawing units,
 * colouring zones and counting plan ids to fix. Most handlers read the zoning of the context
 * service's current folder, open one transaction on the document's database, call the zoning
 * service and then commit. Each transaction sits in a using block, so an early return or an
 * exception before Commit disposes it uncommitted and AutoCAD rolls its changes back. CheckMeasure
 * changes Insunits and saves the zoning without opening a transaction of its own, and DebugIdPlan
 * aborts instead of committing.
 */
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
using BELNOVIK.Switch.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElneRio.Commands.Zoning
{
    public class ZoningCommands
    {
        private readonly IMultiLanguagesService _multiLanguagesService;
        private readonly IZoningService _zoningService;
        private readonly IContextService _contextService;

        /// <summary>
        /// The services are resolved from the Caliburn.Micro container when AutoCAD creates this
        /// command class.
        /// </summary>
        public ZoningCommands()
        {
            _multiLanguagesService = IoC.Get<IMultiLanguagesService>();
            _zoningService = IoC.Get<IZoningService>();
            _contextService = IoC.Get<IContextService>();
        }

        /// <summary>
        /// Commande d'ajout d'une zone du plugin zonage
        /// </summary>
        [CommandMethod("Zoning", "FZZONE", CommandFlags.Modal)]
        public void NewZoneCommand()
        {
            CommandsManager.Run(NewZone, CommandContext.PaletteBrowserInstance | CommandContext.LightActivateSeed);
        }

        private bool NewZone(Document document)
        {
            Database database = document.Database;
            Editor editor = document.Editor;

            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                // On demande à l'utilisateur de sélectionner une zone
                if (EditorUtils.GetEntity(transaction, editor, _multiLanguagesService.GetString("commands.select.text"), new[] { typeof(MText) }) is not MText mText)
                    return false;

                // On demande à l'utilisateur de sélectionner la polyligne décrivant la zone
                var zone = EditorUtils.GetPolygone(transaction, editor, _multiLanguagesService.GetString("commands.select.polyline"));

                // A null outline, such as after a cancelled prompt, ends the command, and the
                // using block then discards the uncommitted transaction.
                if (zone is null)
                    return false;

                // On demande à l'utilisateur de sélectionner les îlots
                List<Entity> islands = EditorUtils.GetMultipleEntities(transaction, editor, _multiLanguagesService.GetString("commands.select.island"), new[] { typeof(Polyline) });

                // The text, the outline and the islands were all opened through this transaction,
                // so AddZone runs inside it, before Commit, while those objects are still valid.
                ZENVERO.Models.Models.Zoning zoning = _contextService.CurrentFolder.Zoning;
                _zoningService.AddZone(zoning, database, transaction, mText, zone, islands);

                transaction.Commit();
            }

            return true;
        }

        /// <summary>
        /// Commande de numérotation des zones du plugin zonage
        /// </summary>
        [CommandMethod("Zoning", "FZAZONING", CommandFlags.Modal)]
        public void AutoZoningCommand()
        {
            CommandsManager.Run(AutoZoning, CommandContext.PaletteBrowserInstance | CommandContext.LightActivateSeed);
        }

        private bool AutoZoning(Document document)
        {
            Database database = document.Database;

            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                ZENVERO.Models.Models.Zoning zoning = _contextService.CurrentFolder.Zoning;
                // AutoZoning does all its work inside this transaction, and nothing reaches the
                // drawing unless it returns normally and Commit follows.
                _zoningService.AutoZoning(zoning, database, transaction);

                transaction.Commit();
            }

            return true;
        }

        /// <summary>
        /// Commande de réinitialisation du zonage : zones passées dans la liste des supprimées, calques,
        /// entités et secteur générés retirés
        /// </summary>
        [CommandMethod("Zoning", "FZRESETZONING", CommandFlags.Modal)]
        public void ResetZoningCommand()
        {
            CommandsManager.Run(ResetZoning, CommandContext.PaletteBrowserInstance | CommandContext.PaletteViewerInstance);
        }

        private bool ResetZoning(Document document)
        {
            Database database = document.Database;

            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                ZENVERO.Models.Models.Zoning zoning = _contextService.CurrentFolder.Zoning;
                // The reset's drawing changes persist only if ResetZoning returns normally; an
                // exception skips Commit and the using block rolls them back.
                _zoningService.ResetZoning(zoning, database, transaction);

                transaction.Commit();
            }

            return true;
        }

        /// <summary>
        /// Commande de positionnement de l'ucs
        /// </summary>
        [CommandMethod("Zoning", "FZSETUCS", CommandFlags.Modal)]
        public void SetUcsCommand()
        {
            CommandsManager.Run(SetUcs, CommandContext.OpenDocument);
        }

        /// <summary>
        /// Two picked points set the new UCS: origin at the first, X axis towards the second. The
        /// PLAN command then aligns the view to that UCS.
        /// </summary>
        private bool SetUcs(Document document)
        {
            Editor editor = document.Editor;

            // GetPairOfPoint already returns the points in WCS.
            if (!editor.GetPairOfPoint(out Point3d point1, out Point3d point2))
                return false;

            editor.SetUcs(point1, Matrix3d.Identity, point2);

            // The leading underscore selects the English command name, and each of the two
            // trailing spaces acts as Enter to accept PLAN's default. The escape character, which
            // cancels any active command, is prefixed only when SelectImplied reports no pickfirst
            // selection, because escape would also clear that selection.
            string plan_command = editor.SelectImplied().Status == PromptStatus.OK ? "_PLAN  " : $"{(char)27}_PLAN  ";
            // SendStringToExecute queues the string, so PLAN runs after this handler returns
            // rather than inside it; the last argument turns off echoing of the command.
            document.SendStringToExecute(plan_command, true, false, false);

            return true;
        }

        [CommandMethod("Zoning", "FZMEASURE", CommandFlags.Modal)]
        public void CheckMeasureCommand()
        {
            CommandsManager.Run(CheckMeasure, CommandContext.PaletteBrowserInstance | CommandContext.PaletteViewerInstance);
        }

        private bool CheckMeasure(Document document)
        {
            Editor editor = document.Editor;
            Database database = document.Database;
            
            // HasValidMeasure is set and saved only when a unit was detected; on failure the
            // zoning keeps its previous state and the handler still returns true.
            if (SetDatabaseUnit(editor, database))
            {
                ZENVERO.Models.Models.Zoning zoning = _contextService.CurrentFolder.Zoning;
                zoning.HasValidMeasure = true;
                _zoningService.Save(database, zoning);
                // AutoStyleHeight runs after SetDatabaseUnit has already written the detected unit
                // to Insunits.
                database.AutoStyleHeight();
            }

            return true;
        }

        /// <summary>
        /// Lance le repérage et la définition automatique des unités de mesure du projet en cours
        /// </summary>
        /// <param name="editor">Editeur dans l'espace de travail AutoCAD en cours</param>
        /// <param name="database">Base de données dans l'espace de travail AutoCAD en cours</param>
        /// <returns>Succés ou non de la détection des unités de mesure</returns>
        private bool SetDatabaseUnit(Editor editor, Database database)
        {
            editor.WriteMessage(Environment.NewLine + _multiLanguagesService.GetString("commands.measure.check"));

            if (!editor.GetPairOfPoint(out Point3d point1, out Point3d point2))
                return false;

            // The Line serves only to measure the distance between the two picked points and is
            // never added to the database; for example, points (0,0,0) and (3,4,0) give a length
            // of 5.
            Line line = new Line(point1, point2);

            // The measured length and two fixed bounds are passed to FindUnit, which returns
            // UnitsValue.Undefined when it finds no matching unit.
            UnitsValue unitFound = GeometryUtils.FindUnit(line.Length, 0.65, 1.15);

            if (unitFound != UnitsValue.Undefined)
            {
                database.Insunits = unitFound;

                // Concatenating Insunits appends the enum member name, such as Millimeters, after
                // the localized label.
                editor.WriteMessage(Environment.NewLine + _multiLanguagesService.GetString("commands.measure.unit") + database.Insunits);
                return true;
            }
            else
            {
                // ShowDialogAsync is not awaited, so the method returns false while the error
                // dialog is still open.
                var errorViewModel = IoC.Get<ErrorViewModel>();
                errorViewModel.Title = _multiLanguagesService.GetString("commands.measure.error.title");
                errorViewModel.Error = _multiLanguagesService.GetString("commands.measure.error.title");
                errorViewModel.Init(true);
                errorViewModel.Description = _multiLanguagesService.GetString("commands.measure.error.description");
                IoC.Get<IWindowManager>().ShowDialogAsync(errorViewModel);

                return false;
            }
        }

        /// <summary>
        /// Commande de coloration des zones du plugin zonage
        /// </summary>
        [CommandMethod("Zoning", "FZFILLCOLOR", CommandFlags.UsePickSet)]
        public void FillColorCommand()
        {
            CommandsManager.Run(FillColor, CommandContext.PaletteBrowserInstance | CommandContext.PaletteViewerInstance);
        }

        private bool FillColor(Document document)
        {
            Database database = document.Database;
            Editor editor = document.Editor;

            ZENVERO.Models.Models.Zoning zoning = _contextService.CurrentFolder.Zoning;

            // The pickfirst selection is read first; the RGB string is asked for only once and is
            // used unchanged for every zone coloured in this run.
            PromptSelectionResult selectedBlocks = editor.SelectImplied();
            string rgb = editor.GetString(_multiLanguagesService.GetString("commands.fillcolor.ask_rgb"), false);
            if (selectedBlocks.Status == PromptStatus.OK)
            {
                var ids = selectedBlocks.Value.GetObjectIds();
                // With a pickfirst selection, all the selected objects are coloured in a single
                // service call and the command ends with true.
                _zoningService.SetZonesColorFromObjectId(zoning, database, ids, rgb);
            }
            else
            {
                // Without a pickfirst selection, the user picks objects one at a time and each is
                // coloured at once. The loop ends only through a return, so this path always
                // finishes with false: either a pick is not OK, as when Escape is pressed, or the
                // catch swallows an exception.
                do
                {
                    try
                    {
                        // SingleOnly ends each prompt after one selection, so each pass of the
                        // loop handles exactly one pick.
                        PromptSelectionOptions pso = new()
                        {
                            SingleOnly = true,
                            SinglePickInSpace = true
                        };

                        PromptSelectionResult selectedPoint = editor.GetSelection(pso);

                        if (selectedPoint.Status == PromptStatus.OK)
                        {
                            // Only the first id of the selection is used, even if the pick
                            // returned more than one.
                            ObjectId id = selectedPoint.Value.GetObjectIds().First();
                            _zoningService.SetZonesColorFromObjectId(zoning, database, id.Yield(), rgb);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch
                    {
                        return false;
                    }
                }
                while (true);
            }

            return true;
        }


        [CommandMethod("Zoning", "FZDEBUGIDPLAN", CommandFlags.UsePickSet)]
        public void DebugIdPlanCommand()
        {
            CommandsManager.Run(DebugIdPlan, CommandContext.PaletteBrowserInstance | CommandContext.PaletteViewerInstance);
        }

        private bool DebugIdPlan(Document document)
        {
            Database database = document.Database;

            ZENVERO.Models.Models.Zoning zoning = _contextService.CurrentFolder.Zoning;
            using (var t = database.TransactionManager.StartTransaction())
            {
                // DebugIdPlan returns a count, which is shown in a message box. Abort then rolls
                // back every change made through this transaction, so the drawing is left
                // unchanged and only the count is reported.
                int fixedIdPlans = _zoningService.DebugIdPlan(zoning, database, t);
                MessageBox.Show($"{fixedIdPlans} fixed");
                t.Abort();
            }

                return true;
        }
    }
}
