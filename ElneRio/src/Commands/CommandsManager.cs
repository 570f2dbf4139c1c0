/*
 * Wraps a command handler in common steps. It opens a log scope, checks the preconditions named by
 * the CommandContext, locks the active document, calls the handler, and then saves, refreshes the
 * palettes or regenerates as the flags ask. A failed check shows a localized message and returns
 * false. Otherwise Run returns true, also after an exception, which ExceptionManager handles. The
 * handler's own bool result is ignored.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Caliburn.Micro;
using ZENVERO.Acad.Utils;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Models;
using ZENVERO.CommonViews;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;
using ElneRio.ViewModels.Palettes;
using System;
using System.Windows;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;

namespace ElneRio.Commands
{
    public static class CommandsManager
    {
        /// <summary>
        /// These static readonly fields are filled from IoC when the class is first used, so the
        /// container must be configured before the first call to Run.
        /// </summary>
        private static readonly IMultiLanguagesService _multiLanguagesService = IoC.Get<IMultiLanguagesService>();
        private static readonly ILoginService _loginService = IoC.Get<ILoginService>();
        private static readonly IContextService _contextService = IoC.Get<IContextService>();
        private static readonly IFC1Logger _fc1Logger = IoC.Get<IFC1Logger>();

        /// <summary>
        /// Once Begin has run, each path calls End exactly once: every early return calls it before
        /// its message box, and the normal and exception paths reach the End after the catch.
        /// </summary>
        public static bool Run(Func<Document, bool> command, CommandContext context)
        {
            _fc1Logger.Begin(command.Method.Name, _contextService.Project?.Organization?.Id, _contextService.Project?.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                // The login check only needs a non-empty access token, and it runs before the lock
                // is taken.
                if (context.HasFlag(CommandContext.NeedLogin) && string.IsNullOrEmpty(_loginService.CurrentUser.AccessToken))
                {
                    _fc1Logger.Warning(FC1LoggerForWhat.NotSpecificForProject, "Error, command need login");
                    _fc1Logger.End();
                    MessageBox.Show(_multiLanguagesService.GetString("global.http_error.forbidden.title"), string.Empty, MessageBoxButton.OK, MessageBoxImage.Stop);
                    return false;
                }

                // The lock lets the handler change the drawing even from Session-flagged commands.
                // It is released when the block ends, whether by return or by exception.
                using (doc.LockDocument())
                {
                    // Zoning is read only when NeedMeasure or NeedZoningFile is set. NeedMeasure
                    // on its own also fails when there is no zoning, so it includes the
                    // zoning-file check.
                    if (context.HasFlag(CommandContext.NeedMeasure) || context.HasFlag(CommandContext.NeedZoningFile))
                    {
                        ZENVERO.Models.Models.Zoning zoning = _contextService?.CurrentFolder?.Zoning;

                        if (context.HasFlag(CommandContext.NeedZoningFile) && zoning == null)
                        {
                            _fc1Logger.Warning(FC1LoggerForWhat.NotSpecificForProject, "error - command for zoning folder only");
                            _fc1Logger.End();
                            MessageBox.Show(_multiLanguagesService.GetString("commands.run.need_zoning_file"), string.Empty, MessageBoxButton.OK, MessageBoxImage.Stop);
                            return false;
                        }

                        if (context.HasFlag(CommandContext.NeedMeasure))
                        {
                            if (zoning == null || !zoning.HasValidMeasure)
                            {
                                _fc1Logger.Warning(FC1LoggerForWhat.NotSpecificForProject, "error - command need measure");
                                _fc1Logger.End();
                                MessageBox.Show(_multiLanguagesService.GetString("commands.run.need_measure"), string.Empty, MessageBoxButton.OK, MessageBoxImage.Stop);
                                return false;
                            }
                        }
                    }

                    _fc1Logger.Information(FC1LoggerForWhat.NotSpecificForProject, "Call command " + command.Method.Name);
                    command(doc);

                    if (context.HasFlag(CommandContext.NeedSave))
                    {
                        _fc1Logger.Information(FC1LoggerForWhat.NotSpecificForProject, "Save current document");
                        EditorUtils.QuickSave(doc);
                    }
                    // Example: NeedLogin alone runs the token check, skips the zoning checks,
                    // calls the handler, skips the save, runs this palette update (neither
                    // NoUpdateUI nor NoMeasure is set) and skips the regen. NoMeasure alone skips
                    // the token check, the zoning checks and this update.
                    if (!context.HasFlag(CommandContext.NoUpdateUI) && !context.HasFlag(CommandContext.NoMeasure))
                    {
                        _fc1Logger.Information(FC1LoggerForWhat.NotSpecificForProject, "Update paletts");
                        PaletteManager.UpdatePaletteContent();
                    }
                    if (context.HasFlag(CommandContext.Regen))
                    {
                        _fc1Logger.Information(FC1LoggerForWhat.NotSpecificForProject, "Regen Acad document");
                        doc.Editor.Regen();
                    }
                }
            }
            catch (System.Exception e)
            {
                // Exceptions from the checks, the lock, the handler or the finishing steps end up
                // here. Run then closes the log scope and still returns true.
                ExceptionManager.HandleException(e, true);
            }

            _fc1Logger.End();
            return true;
        }
    }
}
