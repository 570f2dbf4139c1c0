/*
 * Handles an unexpected exception from one place: it logs the exception, joins the stack traces of
 * its whole inner-exception chain, finds the URL or source involved, records the error in the FC1
 * logger, and notifies Airbrake when the settings allow it. It then fills an ErrorViewModel chosen
 * by exception type and shows it as a dialog. All services are static fields resolved from IoC
 * when the type initializes, so the IoC container must be configured before this class is first
 * used.
 */
using Caliburn.Micro;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.CommonViews.ViewModels.Generic;
using ZENVERO.Languages.Services.Interfaces;
using BELNOVIK.Switch.Airbrake.Services.Interfaces;
using BELNOVIK.Switch.Utils;
using Serilog;
using Sharpbrake.Client.Model;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;

namespace ZENVERO.CommonViews
{
    /// <summary>
    /// Fenetre d'affichage d'une exception, avec entre autre un envoi des erreurs à Airbrake
    /// </summary>
    public static class ExceptionManager
    {
        /// <summary>
        /// Service controlant les fonction d'erreurs
        /// </summary>
        private static readonly IAirbrakeService _airbrakeService = IoC.Get<IAirbrakeService>();

        /// <summary>
        /// Service de gestion des multi langues 
        ///</summary>
        private static readonly IMultiLanguagesService _multiLanguagesService = IoC.Get<IMultiLanguagesService>();

        /// <summary>
        /// Service de gestion des parametres de l'application
        ///</summary>
        private static readonly ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces.ISettingsService _settingsService = IoC.Get<ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces.ISettingsService>();

        /// <summary>
        /// LOGGER
        /// </summary>
        private static readonly ZENVERO.BusinessLogic.Services.Interfaces.IFC1Logger _fc1Logger = IoC.Get<ZENVERO.BusinessLogic.Services.Interfaces.IFC1Logger>();

        /// <summary>
        /// Service de gestion des context de navigation
        /// </summary>
        private static readonly ZENVERO.BusinessLogic.Services.Interfaces.IContextService? _contextService = IoC.Get<ZENVERO.BusinessLogic.Services.Interfaces.IContextService>();

        /// <summary>
        /// Service de diverses fonction de connection a la plateforme
        /// </summary>
        private static readonly ZENVERO.BusinessLogic.Services.Interfaces.ILoginService _loginService = IoC.Get<ZENVERO.BusinessLogic.Services.Interfaces.ILoginService>();


        /// <summary>
        /// Méthode permettant gérer l'affichage et l'envoi à Airbrake des erreurs
        /// </summary>
        /// <param name="exception">Exception à affiché et à envoyé</param>
        /// <param name="withProjectInfos">Indique si on souhaite rajouter des infos liées au projet en cours (pour Airbrake et l'affichage utilisateur)</param>
        public static void HandleException(Exception exception, bool withProjectInfos = true)
        {
            // Logs the full text of the exception as received, before any AggregateException
            // unwrapping, so every inner detail is kept in the log.
            Log.Error(exception.ToString());
            string stackTrace = exception.StackTrace;
            Exception actualException = exception;

            // Walks down to the deepest inner exception and puts each non-empty inner stack trace
            // in front of the text with a dashed separator. For A wrapping B wrapping C, the
            // result reads C, separator, B, separator, A, so the innermost trace comes first.
            while (actualException.InnerException != null)
            {
                actualException = actualException.InnerException;
                if (!String.IsNullOrEmpty(actualException.StackTrace))
                {
                    stackTrace = actualException.StackTrace + Environment.NewLine + "-------------------------------------" + Environment.NewLine + stackTrace;
                }
            }
            // Only one level is unwrapped, and the first inner exception is the one used. The
            // classification below works on that unwrapped exception, while stackTrace still
            // covers the chain of the exception as received.
            if (exception is AggregateException exceptionToUnpack)
            {
                exception = exceptionToUnpack.InnerException;
            }

            // Only a WebException that carries a response gives a real URI here. The other cases
            // use the Source property, which names the object or assembly that raised the error.
            string calledUrl = "";
            if (exception is HttpRequestException httpRequestException)
            {
                calledUrl = httpRequestException.Source;
            }
            else if (exception is WebException webEx && webEx.Response != null)
            {
                calledUrl = webEx.Response.ResponseUri.AbsoluteUri;
            }
            else if(exception is WebException webExD && webExD  != null)
            {
                calledUrl = webExD.Source;
            }
            else if(exception is SocketException socketException && socketException != null)
            {
                calledUrl = socketException.Source;
            }

            // Stays empty when no URL or source was found; otherwise it becomes "calling <value>"
            // and is passed to the FC1 logger as context.
            string actionCalled = "";
            if (!string.IsNullOrEmpty(calledUrl))
            {
                actionCalled = "calling " + calledUrl;
            }

            // The error is recorded before Abort is called on the same logger.
            _fc1Logger.Error(FC1LoggerForWhat.Internal, exception, actionCalled);
            _fc1Logger.Abort();

            // AIRBRAKE NOTICE /////////////////////////////////

            if (_settingsService.AllowInfoToBeSent)
                _airbrakeService.Notify(Severity.Error, exception);

            // AFFICHAGE DE LA FENETRE, EN FONCTION DV TYPE D'EXCEPTION

            ErrorViewModel errorVM = IoC.Get<ErrorViewModel>();
            errorVM.Init(withProjectInfos);
            // The branches are tested in order. The WebException with a response must come before
            // the plain WebException branch, because the plain branch would also match it.
            if (exception is HttpRequestException httpEx)
            {
                errorVM.Title = _multiLanguagesService.GetString("global.network_error.title");
                errorVM.Error = httpEx.Message;
                errorVM.Url = httpEx.Source;
            }
            else if(exception is HttpResponseException httResponseEx)
            {
                // The localisation keys are built from the lowercased enum name. For a 404 status,
                // named NotFound, the keys are "global.http_error.notfound.title" and
                // "...description", and Error reads "404 <title text>".
                errorVM.Title = string.Format(_multiLanguagesService.GetString("global.http_error.title"), (int)httResponseEx.StatusCode);
                errorVM.Error = $"{(int)httResponseEx.StatusCode} {_multiLanguagesService.GetString("global.http_error."+httResponseEx.StatusCode.ToString().ToLower()+".title")}";
                errorVM.Description = _multiLanguagesService.GetString("global.http_error."+ httResponseEx.StatusCode.ToString().ToLower() + ".description");
            }
            else if (exception is WebException webEx && webEx.Response != null)
            {
                errorVM.Title = _multiLanguagesService.GetString("global.network_error.title");
                // The response is cast to HttpWebResponse to read its numeric StatusCode, which
                // builds the same kind of keys as the branch above.
                var response = (HttpWebResponse)webEx.Response;
                errorVM.Error = $"{(int)response.StatusCode} {_multiLanguagesService.GetString("global.http_error." + response.StatusCode.ToString().ToLower() + ".title")}";
                // A non-empty exception message takes precedence over the localised description.
                if (String.IsNullOrEmpty(webEx.Message))
                {
                    errorVM.Description = _multiLanguagesService.GetString("global.http_error." + response.StatusCode.ToString().ToLower() + ".description");
                }
                else
                {
                    errorVM.Description = webEx.Message;
                }
                errorVM.Url = webEx.Response.ResponseUri.AbsoluteUri;
            }
            else if (exception is WebException webEx1)
            {
                errorVM.Title = _multiLanguagesService.GetString("global.network_error.title");
                // The keys come from the WebExceptionStatus name; Timeout gives
                // "global.http_error.timeout.title". The ?? "" shows an empty string when the
                // lookup returns null.
                errorVM.Error = _multiLanguagesService.GetString("global.http_error." + webEx1.Status.ToString().ToLower() + ".title") ?? "";
                if (string.IsNullOrEmpty(webEx1.Message))
                {
                    errorVM.Description = _multiLanguagesService.GetString("global.http_error." + webEx1.Status.ToString().ToLower() + ".description");
                }
                else
                {
                    errorVM.Description = webEx1.Message;
                }
                errorVM.Url = webEx1.Source;
            }
            else if(exception is SocketException sEx)
            {
                errorVM.Title = _multiLanguagesService.GetString("global.network_error.title");
                // The keys come from the SocketError name; ConnectionRefused gives
                // "global.http_error.connectionrefused.title".
                errorVM.Error = _multiLanguagesService.GetString("global.http_error." + sEx.SocketErrorCode.ToString().ToLower() + ".title") ?? "";
                errorVM.Description = _multiLanguagesService.GetString("global.http_error." + sEx.SocketErrorCode.ToString().ToLower() + ".description");
                errorVM.Url = sEx.Source;
            }
            else
            {
                // Generic fallback: Title and Error both use the generic title key, and the
                // exception message becomes the description.
                errorVM.Title = _multiLanguagesService.GetString("global.error.title");
                errorVM.Error = _multiLanguagesService.GetString("global.error.title");
                errorVM.Description = exception.Message;
            }
            // Assigned after every branch, so each dialog shows the combined chain trace.
            errorVM.Stack = stackTrace;

            // The task from ShowDialogAsync is not awaited, so HandleException returns without
            // waiting for the dialog to close.
            IoC.Get<Caliburn.Micro.IWindowManager>().ShowDialogAsync(errorVM);

        }
    }
}
