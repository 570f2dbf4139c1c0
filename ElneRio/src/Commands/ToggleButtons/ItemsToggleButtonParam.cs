/*
 * Opens a module-choice dialog from a ribbon toggle and reloads the items palette when the user
 * confirms. The dialog is initialized from the browser palette's current project. On OK the
 * palette is forced off, Restituer is called on that same project, and the items are refreshed by
 * module. The toggle is reset after every dialog, so it acts like a push button. The log session
 * opens before the try and closes in finally, so End runs on every exit, including the early
 * return and exceptions.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Windows;
using Caliburn.Micro;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.CommonViews.ViewModels;
using System;
using System.Windows.Input;


namespace ElneRio.Commands.ToggleButtons
{
    public class ItemsToggleButtonParam : ICommand
    {
        private readonly IFC1Logger _fc1Logger;
        private readonly IContextService _contextService;
        private readonly ILoginService _loginService;

        public event EventHandler CanExecuteChanged;

        public ItemsToggleButtonParam()
        {
            _fc1Logger = IoC.Get<IFC1Logger>();
            _contextService = IoC.Get<IContextService>();
            _loginService = IoC.Get<ILoginService>();
        }

        /// <summary>
        /// defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
        {
            // Always executable; unlike the other toggles it does not check for a loaded project.
            return (true);
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {
            _fc1Logger.Begin("click ItemsToggleButtonParam", _contextService.Project?.Organization?.Id, _contextService.Project?.Id, _loginService.CurrentUser.FcUserId);
            try
            {
                if (Application.DocumentManager.MdiActiveDocument == null) return;

                var button = parameter as RibbonToggleButton;

                var pluginContextService = IoC.Get<IPluginContextService>();

                ModuleChoiceViewModel choiceWindow = IoC.Get<ModuleChoiceViewModel>();

                var browserPaletteViewModelInstance = PaletteManager.GetBrowserModelInstance();

                // Initialize and Restituer receive the same project instance, taken once from the
                // browser palette.
                choiceWindow.Initialize(browserPaletteViewModelInstance.CurrentProject);
                choiceWindow.ShowDialog();

                // The toggle is reset whatever the outcome, including cancel, so it never stays
                // pressed.
                button.IsActive = false;
                button.IsChecked = false;

                // Only an explicit true reloads; any other result leaves the palette as it was.
                if (choiceWindow.DialogResult == true)
                {
      
                    _fc1Logger.Information(FC1LoggerForWhat.Client, "Refreah items ");
                    // Order matters here: the palette is forced off, then Restituer applies the
                    // choice, then the items are rebuilt by module.
                    PaletteManager.UpdateItemsPaletteOffForce();

                    choiceWindow.Restituer(browserPaletteViewModelInstance.CurrentProject);

                    browserPaletteViewModelInstance.RefreshItemsByModule();
 
                }
                return;
            }
            catch (Exception ex)
            {
                // The exception is swallowed after logging; the finally block still closes the log
                // session.
                _fc1Logger.Error(FC1LoggerForWhat.Client, ex);
                return;
            }
            finally
            {
                _fc1Logger.End();
            }
        }
    }
}
