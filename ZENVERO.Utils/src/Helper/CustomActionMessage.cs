/*
 * Extends Caliburn.Micro's ActionMessage so an exception thrown by the base invocation is caught
 * here. The exception is reported to Airbrake, written to Serilog and the FC1 logger, then shown
 * to the user in an error message box with a translated prefix.
 */
using Caliburn.Micro;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Languages.Services.Interfaces;
using BELNOVIK.Switch.Airbrake.Services.Interfaces;
using Sharpbrake.Client.Model;
using System;
using System.Windows;

namespace ZENVERO.Utils.Helper
{
    public class CustomActionMessage : ActionMessage
    {
        private readonly IAirbrakeService _airbrakeService;
        private readonly IMultiLanguagesService _multiLanguagesService;
        private readonly IFC1Logger _fc1Logger;

        public CustomActionMessage(IAirbrakeService airbrakeService, IMultiLanguagesService multiLanguagesService, IFC1Logger fC1Logger)
        {
            _airbrakeService = airbrakeService;
            _multiLanguagesService = multiLanguagesService;
            _fc1Logger = fC1Logger;
        }

        /// <summary>
        /// The method is async void because it overrides a void method. Only the Airbrake
        /// notification is awaited.
        /// </summary>
        protected override async void Invoke(object eventArgs)
        {
            try
            {
                //to call any other action and execute the parent class behaviour
                base.Invoke(eventArgs);
            }
            catch (Exception ex)
            {
                // Example: the translated AnErrorOccured text, a newline, then the exception's
                // message.
                var messageForUser = _multiLanguagesService.GetString("AnErrorOccured") + Environment.NewLine + ex.Message;
                // The steps after this await run only once Notify completes. If Notify throws, the
                // logging and message box are skipped.
                await _airbrakeService.Notify(Severity.Error, ex);
                Serilog.Log.Error(ex.Message + Environment.NewLine + ex.StackTrace);
                _fc1Logger.Error(FC1LoggerForWhat.UI, ex);
                MessageBox.Show(messageForUser, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
