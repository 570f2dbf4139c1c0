using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Windows;
using Caliburn.Micro;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using System;
using System.Windows.Input;

namespace ElneRio.Commands.ToggleButtons
{
    /// <summary>
    /// Generic Button: send a command (string) to the editor
    /// </summary>
    public class ProjectCommandButton : ICommand
    {
        private readonly IFC1Logger _fc1Logger;
        private readonly IContextService _contextService;
        private readonly ILoginService _loginService;

        #region Event handlers

        /// <summary>
        /// Occurs when changes occur that affect whether the command should execute.
        /// </summary>        
        public event EventHandler CanExecuteChanged;

        #endregion

        public ProjectCommandButton()
        {
            _fc1Logger = IoC.Get<IFC1Logger>();
            _contextService = IoC.Get<IContextService>();
            _loginService = IoC.Get<ILoginService>();
        }

        #region ICommand Members

        /// <summary>
        /// defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
        {
            return (ZENVERO.Models.Models.Project.Instance != null && ZENVERO.Models.Models.Project.Instance.Id != null);
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {
            try
            {
                var button = parameter as RibbonButton;
                // CommandParameter is read before the null check that follows, so a
                // non-RibbonButton parameter throws here and is only logged.
                _fc1Logger.Begin("click " + button.CommandParameter, _contextService.Project?.Organization?.Id, _contextService.Project?.Id, _loginService.CurrentUser.FcUserId);


                if (Application.DocumentManager.MdiActiveDocument == null) return;


                if (button != null)
                {
                    var commandToSend = (string)button.CommandParameter;
                    if (!string.IsNullOrEmpty(commandToSend))
                    {
                        // The added newline submits the command line. The flags activate the
                        // document, keep the command out of the undo group, and echo it.
                        Application.DocumentManager.MdiActiveDocument.SendStringToExecute(commandToSend + "\n", true, false, true);
                    }
                    // Clears the checked state so a plain button does not look pressed after
                    // sending.
                    button.IsChecked = false;

                }
                _fc1Logger.End();
            }
            catch (Exception ex)
            {
                _fc1Logger.Error(FC1LoggerForWhat.Client, ex);
                // End is also called here because the try ends its scope only on the success path;
                // an early return skips both calls.
                _fc1Logger.End();

            }
        }

        #endregion
    }
}
