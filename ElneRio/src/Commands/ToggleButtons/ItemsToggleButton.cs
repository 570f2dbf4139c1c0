/*
 * Shows or hides items from a ribbon toggle. It reads the toggle's checked state, picks a
 * localized caption to match, refreshes the browser palette's items, and switches the items
 * palette and the items-parameters button on or off. The logger, context and login services are
 * resolved from the Caliburn.Micro IoC container in the constructor, so the container must be set
 * up before the ribbon creates this command. Any exception is logged and swallowed, so it never
 * reaches the ribbon.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Windows;
using Caliburn.Micro;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;
using System;
using System.Windows.Input;


namespace ElneRio.Commands.ToggleButtons
{
    public class ItemsToggleButton : ICommand
    {
        private readonly IFC1Logger _fc1Logger;
        private readonly IContextService _contextService;
        private readonly ILoginService _loginService;

        public event EventHandler CanExecuteChanged;

        public ItemsToggleButton()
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
            // Enabled only while a project instance exists and has a non-null Id.
            return (Project.Instance != null && Project.Instance.Id != null);
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {
            try
            {
                // Null-conditional access means a missing project or organization logs null ids
                // instead of throwing.
                _fc1Logger.Begin("click ItemsToggleButton", _contextService.Project?.Organization?.Id, _contextService.Project?.Id, _loginService.CurrentUser.FcUserId);
                // With no active drawing there is nothing to refresh, so the method returns before
                // touching the button.
                if (Application.DocumentManager.MdiActiveDocument == null) return;

                // The parameter is expected to be the ribbon toggle itself.
                var button = parameter as RibbonToggleButton;
                var languagesService = IoC.Get<IMultiLanguagesService>();

                // Checked means items are shown, so the caption offers to hide them; unchecked
                // offers to see them.
                if (button.IsChecked)
                {
                    button.Text = languagesService.GetString("ribbon.hide_items");
                }
                else
                {
                    button.Text = languagesService.GetString("ribbon.see_items");
                }

                //mettre à jour parce que le toggle est changé
                PaletteManager.GetBrowserModelInstance().RefreshItems();
                // The refresh above runs in both states; only the unchecked path forces the
                // palette off.
                if (!button.IsChecked)
                {
                    _fc1Logger.Information(FC1LoggerForWhat.Client, "close item palette");

                    PaletteManager.UpdateItemsPaletteOffForce();

                    // The parameters button stays usable only while items are shown.
                    Plugin.SetSeeItemsParamsButtonEnabled(false);
                }
                else
                {
                    _fc1Logger.Information(FC1LoggerForWhat.Client, "show item palette");
                    Plugin.SetSeeItemsParamsButtonEnabled(true);
                }
                _fc1Logger.End();

            }
            catch (Exception ex)
            {
                // The empty message is passed along with the exception.
                _fc1Logger.Error(FC1LoggerForWhat.Client, ex, "");
            }
        }
    }
}
