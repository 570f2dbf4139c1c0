/*
 * AutoCAD loads this class as the add-in entry point. It builds the plugin's services, prepares
 * settings, logging, language and palettes when the add-in loads, and tears them down when AutoCAD
 * closes. Ribbon creation, the version check and auto-login wait for the application's first Idle
 * event, and then the ribbon is styled for the login state and colour theme. The ribbon tab,
 * panel, button and separator IDs are kept in static fields. The public static methods reuse them
 * to restyle the ribbon, enable buttons or read toggle state, so they only work after the ribbon
 * has been built. A Hangfire background server and a five-minute recurring job call the logger's
 * SendTo while a user is logged in.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Caliburn.Micro;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.BusinessLogic.Utils.Models.Wellalia;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using ZENVERO.BusinessLogic.Utils.Services.Wellalia.Interfaces;
using ZENVERO.CommonViews.ViewModels;
using ZENVERO.Languages.Exceptions;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models.Enums;
using ZENVERO.Resources;
using BELNOVIK.Switch.Airbrake.Services.Interfaces;
using Hangfire;
using Hangfire.Storage;
using Media = System.Windows.Media;
using Environment = System.Environment;
using Serilog;
using PluginApplication = Autodesk.AutoCAD.ApplicationServices.Application;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;
using System.Reflection;
using ElneRio.Commands.ToggleButtons;

namespace ElneRio
{
    /// <summary>
    /// AutoCAD creates one instance and calls Initialize when the add-in loads and Terminate when
    /// it closes; the static members live beside it so ribbon commands can reach shared ribbon
    /// state without holding the instance.
    /// </summary>
    public class Plugin : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        /// <summary>
        /// Services resolved once in the constructor from the Caliburn.Micro IoC container and used
        /// by the instance methods; the static methods resolve their own copies instead.
        /// </summary>
        private readonly IAirbrakeService _airbrakeService;
        private readonly PluginBootstrapper _bootstrapper;
        private readonly IMultiLanguagesService _multiLanguagesService;
        private readonly IRibbonService _ribbonService;
        private readonly ISettingsService _settingsService;
        private readonly ISoftwareVersionService _softwareVersionService;
        private readonly ILoginService _loginService;
        private readonly IPluginContextService _pluginContextService;
        private readonly IContextService _contextService;
        /// <summary>
        /// Static so the static ribbon and job methods can log; it is assigned by the constructor,
        /// so an instance must exist before any of them runs.
        /// </summary>
        private static IFC1Logger _fc1Logger;

        /// <summary>
        /// The tab ID is a fixed string, while the panel ID is whatever AddPanel returns; every
        /// later ribbon call addresses buttons through this pair.
        /// </summary>
        private static string addInTabId;
        private static string belnovikPanelId;

        /// <summary>
        /// Filled by InitializeRibbon with the IDs the ribbon service returns; they stay null until
        /// then, and every static ribbon method passes them back to the service.
        /// </summary>
        private static string loginButtonId;
        private static string aboutButtonId;
        private static string helpButtonId;
        private static string panelsButtonId;
        private static string refreshButtonId;
        private static string countButtonId;
        private static string batchRenameButtonId;
        private static string seeInWebButtonId;
        private static string seeItemsButtonId;
        private static string seeDocumentsButtonId;
        private static string seeItemsParamsButtonId;

        /// <summary>
        /// Separator IDs, kept so the separators can be hidden and shown with the project buttons
        /// on login and logout.
        /// </summary>
        private static string separ1;
        private static string separ2;

        /// <summary>
        /// Created in OnInitialized and disposed in Terminate; it runs the jobs queued in
        /// Hangfire's current storage, including the recurring log send.
        /// </summary>
        private static BackgroundJobServer _backgroundJobServer;

        /// <summary>
        /// Only Autodesk.AutoCAD.Runtime.Exception is caught here; any other exception thrown while
        /// building the bootstrapper or resolving services leaves the constructor.
        /// </summary>
        public Plugin()
        {
            try
            {
                // Subscribed before the bootstrapper is built, so assembly loads that fail while
                // the bootstrapper and services are created can go through
                // AssemblyResolve.Resolve.
                AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolve.Resolve;
                _bootstrapper = new PluginBootstrapper();

                // Each service is taken from the IoC container after the bootstrapper has been
                // constructed, in the order listed; the static logger is resolved last.
                _airbrakeService = IoC.Get<IAirbrakeService>();
                _multiLanguagesService = IoC.Get<IMultiLanguagesService>();
                _ribbonService = IoC.Get<IRibbonService>();
                _settingsService = IoC.Get<ISettingsService>();
                _softwareVersionService = IoC.Get<ISoftwareVersionService>();
                _pluginContextService = IoC.Get<IPluginContextService>();
                _loginService = IoC.Get<ILoginService>();
                _contextService = IoC.Get<IContextService>();
                _fc1Logger = IoC.Get<IFC1Logger>();
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // The error is reported four ways: Serilog, the error-notification service, the
                // plugin logger, and a message box with the localized "AnErrorOccured" text plus
                // the exception message.
                Log.Error(ex.ToString());
                _airbrakeService.Notify(Sharpbrake.Client.Model.Severity.Critical, ex);
                _fc1Logger.Error(FC1LoggerForWhat.UI, ex, "Plugin/constructor");
                System.Windows.MessageBox.Show(_multiLanguagesService.GetString("AnErrorOccured") + Environment.NewLine + ex.Message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Check if new version of tool are available
        /// </summary>
        private async Task CheckVersion()
        {
            // Compares the version stored by InitializeSettings with the one the version service
            // returns for the current software name; every failure is logged and swallowed, so
            // OnInitialized goes on to build the ribbon.
            _fc1Logger.Information(FC1LoggerForWhat.UI, "CheckVersion");
            try
            {
                Version curVersion = _settingsService.Version;
                string software = _settingsService.Software.ToString();
                SoftwareVersion softwareVersion = await _softwareVersionService.GetSoftwareVersion(software);
                // Nothing is shown when the service returns null or a version that is equal or
                // lower; for example, current 2.3.0 and remote 2.4.0 opens the dialog, while
                // remote 2.3.0 does not.
                if (softwareVersion != null
                    && curVersion < softwareVersion.Version)
                {
                    // Montrer la fenêtre d'update
                    var newUpdateViewModel = IoC.Get<NewUpdateViewModel>();
                    newUpdateViewModel.Version = softwareVersion.Version.ToString();
                    await IoC.Get<IWindowManager>().ShowDialogAsync(newUpdateViewModel);
                    // DialogResult is a nullable bool, so a closed or cancelled dialog (null or
                    // false) skips opening the page.
                    if (newUpdateViewModel.DialogResult == true)
                    {
                        _fc1Logger.Information(FC1LoggerForWhat.UI, "CheckVersion goto help center");
                        // The update address comes from a localized resource, so it can differ by
                        // language; UseShellExecute lets the operating system open the URL in the
                        // default handler.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(_multiLanguagesService.GetString("global.update.url")) { UseShellExecute = true });
                    }
                }
            }
            catch (System.Exception ex)
            {
                _fc1Logger.Error(FC1LoggerForWhat.UI, ex, "Error in check version");
            }
        }

        /// <summary>
        /// Runs once, on the first Idle event after Initialize. OnInitialized is async void, so it
        /// returns at its first await, and the handler then unsubscribes itself so later idle
        /// events do not start initialization again.
        /// </summary>
        private void Handler(object sender, EventArgs? args)
        {
            OnInitialized();
            Core.Application.Idle -= Handler;
        }
        /// <summary>
        /// Order matters here: settings come first so the version and reporting flag exist, and the
        /// logger is then initialized with the AutoCAD version. The language is set before the
        /// ribbon, which is built later on Idle from localized strings. Any exception is reported
        /// and shown in a message box instead of propagating to AutoCAD.
        /// </summary>
        void Autodesk.AutoCAD.Runtime.IExtensionApplication.Initialize()
        {
            try
            {
                // Sets the version, software and reporting flag before anything logs or reports
                // errors.
                InitializeSettings();
                _fc1Logger.Initialize("Acad." + Core.Application.Version.ToString());
                _fc1Logger.Begin("Initialize plugin");
                try
                {
                    // Wrapped on its own, so a failed plotter-file copy is only logged and the
                    // rest of Initialize still runs.
                    CheckPlotterDevice();
                }
                catch (System.Exception ex)
                {
                    _fc1Logger.Error(FC1LoggerForWhat.UI, ex, "Error in CheckPlotterDevice");
                }
                InitializeFeatureFlags();

                // Langue
                _fc1Logger.Information(FC1LoggerForWhat.UI, "Init Langage");
                // The product LCID is turned into a culture name, for example 1033 gives "en-US";
                // SetLanguage uses that name for all later GetString lookups.
                string language = new CultureInfo(Autodesk.AutoCAD.Runtime.SystemObjects.DynamicLinker.ProductLcid).Name; // 'fr-FR' ou 'en-US'
                _multiLanguagesService.SetLanguage(language);
                // From here on, a missing resource key raises an event that is reported as a
                // warning instead of failing the lookup.
                _multiLanguagesService.ResourceKeyNotFound += OnMultiLanguagesServiceOnResourceKeyNotFound;
                _fc1Logger.Information(FC1LoggerForWhat.UI, "Call ClearCache");
                _pluginContextService.ClearCache();

                //Initialise Palette
                PaletteManager.Initialize();

                // Ribbon, version check and login are deferred to the Idle handler rather than
                // done inside Initialize.
                Core.Application.Idle += Handler;
                AcadEventManager.FireEvents();
                _fc1Logger.End();
            }
            catch (System.Exception ex)
            {
                // Because the catch is outside the steps above, one failure skips every step after
                // it, including the Idle subscription.
                Log.Error(ex.ToString());
                _fc1Logger.Error(FC1LoggerForWhat.UI, ex, "Error during Initialize");
                _airbrakeService.Notify(Sharpbrake.Client.Model.Severity.Critical, ex);
                System.Windows.MessageBox.Show(_multiLanguagesService.GetString("AnErrorOccured") + Environment.NewLine + ex.Message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// async void event handler; the empty catch keeps an error from the notification or the
        /// logger from escaping, since an exception from an async void method never reaches the
        /// code that raised the event.
        /// </summary>
        private async void OnMultiLanguagesServiceOnResourceKeyNotFound(object sender, ResourceKeyNotFoundException args)
        {
            try
            {
                await _airbrakeService.Notify(Sharpbrake.Client.Model.Severity.Warning, args);
                _fc1Logger.Warning(FC1LoggerForWhat.UI, args.Message);
            }
            catch { }
        }

        /// <summary>
        /// Combines five feature flags with bitwise OR into a single value and stores it in the
        /// context service.
        /// </summary>
        private void InitializeFeatureFlags()
        {
            _fc1Logger.Information(FC1LoggerForWhat.UI, "InitializeFeatureFlags");
            _contextService.SetFeatureFlags(FeatureFlagsEnum.Clouds | FeatureFlagsEnum.Cloud4Archi | FeatureFlagsEnum.AbacusPositionning | FeatureFlagsEnum.ControlAbacus | FeatureFlagsEnum.Others);
        }

        /// <summary>
        /// Copie le pilote SOLRALIO (pc3 et pmp) dans les dossiers d'imprimantes d'AutoCAD
        /// </summary>
        private void CheckPlotterDevice()
        {
            // Overwrites the SOLRALIO pc3 and pmp files in AutoCAD's plotter folders on every
            // start, so a changed or deleted copy is restored.
            _fc1Logger.Information(FC1LoggerForWhat.UI, "CheckPlotterDevice");
            // Read through a dynamic COM object, so the preference members are only resolved at
            // run time and a missing member throws at that point.
            dynamic acad = PluginApplication.AcadApplication;
            // Both preferences can list several folders separated by ';'; only the first is used,
            // for example "first;second" gives "first".
            var printerDescPath = ((string)acad.Preferences.Files.PrinterDescPath).Split(';').FirstOrDefault();
            var printerConfigPath = ((string)acad.Preferences.Files.PrinterConfigPath).Split(';').FirstOrDefault();
            var belnovikPc3 = Path.Combine(printerConfigPath, "SOLRALIO.pc3");
            var belnovikPmp = Path.Combine(printerDescPath, "SOLRALIO.pmp");

            var fc1PicPath = FileUtils.GetResourceFilePath("SOLRALIO.pmp");
            var fc1Pc3Path = FileUtils.GetResourceFilePath("SOLRALIO.pc3");

            // The third argument true overwrites an existing file; a missing source file or an
            // unwritable target throws to the try block around this call in Initialize.
            File.Copy(fc1PicPath, belnovikPmp, true);
            File.Copy(fc1Pc3Path, belnovikPc3, true);
            _fc1Logger.Information(FC1LoggerForWhat.UI, "CheckPlotterDevice finish");
        }

        /// <summary>
        /// The version comes from the running assembly's metadata and later feeds the comparison in
        /// CheckVersion.
        /// </summary>
        private void InitializeSettings()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            _settingsService.SetVersion(version);
            _settingsService.SetSoftware(ZENVERO.BusinessLogic.Utils.Models.Belnovik.Software.Belnovik);
            // The error-notification service is switched on only when the settings allow
            // information to be sent.
            _airbrakeService.SetActive(_settingsService.AllowInfoToBeSent);
        }

        /// <summary>
        /// Creates the panel and every button once and stores their IDs in the static fields.
        /// Login, about, help and panels are always created. Which buttons are shown depends on
        /// UpdateRibbonTheme and UpdateRibbonPalette, which must run after this method.
        /// </summary>
        private void InitializeRibbon()
        {
            _fc1Logger.Information(FC1LoggerForWhat.UI, "InitializeRibbon");

            // Ace tab
            addInTabId = "ACAD.RBN_00012112";  //Complément

            // Fianlcad Panel
            belnovikPanelId = _ribbonService.AddPanel(addInTabId, "Belnovik");

            // Create section buttons
            loginButtonId = _ribbonService.AddCommandButton(addInTabId, belnovikPanelId, _multiLanguagesService.GetString("ribbon.disconnected.login"), null, "FLOGIN", Images.RibpowerDark);
            // Buttons built with a null command object and a command name run that name; the ones
            // built with a ProjectCommandButton pass that object instead.
            aboutButtonId = _ribbonService.AddCommandButton(addInTabId, belnovikPanelId, _multiLanguagesService.GetString("ribbon.connected.about"), null, "FAbout", Images.RibinfoDark);
            helpButtonId = _ribbonService.AddCommandButton(addInTabId, belnovikPanelId, _multiLanguagesService.GetString("ribbon.connected.help_center"), null, "FHelp", Images.Ribhelp_circleDark);
            panelsButtonId = _ribbonService.AddCommandButton(addInTabId, belnovikPanelId, _multiLanguagesService.GetString("ribbon.connected.show_panels"), null, "FPanels", Images.RibeyeDark);
            // Refresh and count are both created with the same refresh image; UpdateRibbonTheme
            // later gives the count button its own image.
            refreshButtonId = _ribbonService.AddCommandButton(addInTabId, belnovikPanelId, _multiLanguagesService.GetString("ribbon.connected.refresh"), new ProjectCommandButton(), "FRefreshProject", Images.RibRefreshDark);
            countButtonId = _ribbonService.AddCommandButton(addInTabId, belnovikPanelId, _multiLanguagesService.GetString("ribbon.connected.count"), new ProjectCommandButton(), "FProjectCount", Images.RibRefreshDark);
            batchRenameButtonId = _ribbonService.AddCommandButton(addInTabId, belnovikPanelId, _multiLanguagesService.GetString("BatchRename.Menu"), new ProjectCommandButton(), "FBatchRename", Images.RibBatchDark);
            separ1 = _ribbonService.AddSeparator(addInTabId, belnovikPanelId);
            // A toggle button whose state IsButtonItemActive reads back.
            seeItemsButtonId = _ribbonService.AddToggleCommandButton(addInTabId, belnovikPanelId, _multiLanguagesService.GetString("ribbon.see_items"), new ItemsToggleButton(), null, Images.RibSeePinDark);
            // The parameters button is created disabled and stays so until the items toggle turns
            // it on through SetSeeItemsParamsButtonEnabled.
            seeItemsParamsButtonId = _ribbonService.AddCommandButton(addInTabId, belnovikPanelId, _multiLanguagesService.GetString("ribbon.see_itemsParam"), new ItemsToggleButtonParam(), null, Images.RibSettingsDark, isEnable: false);
            SetSeeItemsParamsButtonEnabled(false);
            separ2 = _ribbonService.AddSeparator(addInTabId, belnovikPanelId);
            seeInWebButtonId = _ribbonService.AddCommandButton(addInTabId, belnovikPanelId, _multiLanguagesService.GetString("ribbon.connected.see_on_web"), null, "FSeeOnWeb", Images.RibSeeInWebDark);
            seeDocumentsButtonId = _ribbonService.AddCommandButton(addInTabId, belnovikPanelId, _multiLanguagesService.GetString("ribbon.connected.SeeA0OnWeb"), new ProjectCommandButton(), "FSeeDocOnWeb", Images.RibSeeDocDark);
            _fc1Logger.Information(FC1LoggerForWhat.UI, "InitializeRibbon finish");
        }


        /// <summary>
        /// Resolves the ribbon service on each call and uses the stored IDs, so it can only act
        /// after InitializeRibbon has set them.
        /// </summary>
        public static void SetSeeItemsParamsButtonEnabled(bool active)
        {
            IRibbonService _ribbonService = IoC.Get<IRibbonService>();
            _ribbonService.SetButtonIsEnable(addInTabId, belnovikPanelId, seeItemsParamsButtonId, active);
        }

        /// <summary>
        /// Restyles every button for the current login state and colour theme, then updates the
        /// panels button and the palettes. It runs at the end of OnInitialized and can be called
        /// again after a login, logout or theme change.
        /// </summary>
        public static void UpdateRibbonTheme()
        {
            _fc1Logger.Information(FC1LoggerForWhat.UI, "UpdateRibbonTheme");
            IRibbonService _ribbonService = IoC.Get<IRibbonService>();
            IMultiLanguagesService _multiLanguagesService = IoC.Get<IMultiLanguagesService>();
            ILoginService _loginService = IoC.Get<ILoginService>();
            // The cast unboxes to short before widening to int, because a boxed value can only be
            // unboxed to its exact type. A value of 0 means dark and any other value, for example
            // 1, means light.
            int systemTheme = (short)Core.Application.GetSystemVariable("COLORTHEME");
            bool isDarkTheme = systemTheme == 0;

            // A user counts as logged in only when CurrentUser is set and active; a user who is
            // present but inactive gets the logged-out layout.
            if (_loginService.CurrentUser != null && _loginService.CurrentUser.IsActive)
            {
                // Update login button text to user logged in
                _ribbonService.SetButtonText(addInTabId, belnovikPanelId, loginButtonId, _multiLanguagesService.GetString("ribbon.connected.account"));

                if (isDarkTheme)
                {
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, loginButtonId, Images.RibuserDark);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, aboutButtonId, Images.RibinfoDark);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, helpButtonId, Images.Ribhelp_circleDark);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, refreshButtonId, Images.RibRefreshDark);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, countButtonId, Images.RibVerifDark);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, batchRenameButtonId, Images.RibBatchDark);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, seeInWebButtonId, Images.RibSeeInWebDark);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, seeItemsButtonId, Images.RibSeePinDark);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, seeItemsParamsButtonId, Images.RibSettingsDark);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, seeDocumentsButtonId, Images.RibSeeDocDark);
                }

                else
                {
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, loginButtonId, Images.RibuserLight);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, aboutButtonId, Images.RibinfoLight);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, helpButtonId, Images.Ribhelp_circleLight);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, refreshButtonId, Images.RibRefreshLight);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, countButtonId, Images.RibVerifLight);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, batchRenameButtonId, Images.RibBatchLight);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, seeInWebButtonId, Images.RibSeeInWebLight);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, seeItemsButtonId, Images.RibSeePinLight);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, seeItemsParamsButtonId, Images.RibSettingsLight);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, seeDocumentsButtonId, Images.RibSeeDocLight);
                }

                // Logged in, the project buttons and both separators are shown; logged out, they
                // are hidden.
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, seeInWebButtonId, true);
                // The panels button is missing from both visibility lists; UpdateRibbonPalette,
                // called at the end, decides whether it is shown.
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, refreshButtonId, true);
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, countButtonId, true);
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, batchRenameButtonId, true);
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, seeItemsButtonId, true);
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, seeItemsParamsButtonId, true);
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, separ1, true);
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, separ2, true);
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, seeDocumentsButtonId, true);
            }

            else
            {
                // Hidden buttons keep whatever image they had last; only login, about and help are
                // re-imaged below, because only they stay visible.
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, seeInWebButtonId, false);
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, refreshButtonId, false);
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, countButtonId, false);
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, batchRenameButtonId, false);
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, seeItemsButtonId, false);
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, seeItemsParamsButtonId, false);
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, separ1, false);
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, separ2, false);
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, seeDocumentsButtonId, false);

                // Update login button text to login
                _ribbonService.SetButtonText(addInTabId, belnovikPanelId, loginButtonId, _multiLanguagesService.GetString("ribbon.disconnected.login"));

                // Same dark/light choice as above, limited to the three buttons a logged-out user
                // sees.
                if (isDarkTheme)
                {
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, loginButtonId, Images.RibpowerDark);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, aboutButtonId, Images.RibinfoDark);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, helpButtonId, Images.Ribhelp_circleDark);
                }

                else
                {
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, loginButtonId, Images.RibpowerLight);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, aboutButtonId, Images.RibinfoLight);
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, helpButtonId, Images.Ribhelp_circleLight);
                }
            }

            // Runs last so the panels button reflects the login state and theme just applied; the
            // palettes then receive the same dark flag.
            UpdateRibbonPalette();
            PaletteManager.UpdateTheme(isDarkTheme);
            _fc1Logger.Information(FC1LoggerForWhat.UI, "UpdateRibbonTheme finish");
        }

        /// <summary>
        /// Passing state makes the button follow that value instead of asking PaletteManager.
        /// Callers that just showed or hid the palette can pass the new state directly.
        /// </summary>
        public static void UpdateRibbonPalette(bool? state = null)
        {
            _fc1Logger.Information(FC1LoggerForWhat.UI, "UpdateRibbonPalette");
            IRibbonService _ribbonService = IoC.Get<IRibbonService>();
            IMultiLanguagesService _multiLanguagesService = IoC.Get<IMultiLanguagesService>();
            ILoginService _loginService = IoC.Get<ILoginService>();
            int systemTheme = (short)Core.Application.GetSystemVariable("COLORTHEME");
            bool isDarkTheme = systemTheme == 0;
            bool isLogged = _loginService.CurrentUser != null && _loginService.CurrentUser.IsActive;
            // For example, state true is used as-is, and state null queries
            // PaletteManager.IsPaletteVisible().
            bool isPaletteVisible = state==null ?PaletteManager.IsPaletteVisible() : (bool)state;

            // When logged out, the panels button is hidden and the method returns before the
            // closing log line.
            if (!isLogged)
            {
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, panelsButtonId, false);
                return;
            }

            else
            {
                // Four cases come from theme and visibility. A visible palette gives the
                // crossed-eye image and "hide" text; a hidden one gives the eye image and "show"
                // text, each in the dark or light variant.
                if (isDarkTheme && isPaletteVisible)  // Show panels
                {
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, panelsButtonId, Images.Ribeye_offDark);
                    _ribbonService.SetButtonText(addInTabId, belnovikPanelId, panelsButtonId, _multiLanguagesService.GetString("ribbon.connected.hide_panels"));
                }

                else if (isDarkTheme)  // Hide panels
                {
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, panelsButtonId, Images.RibeyeDark);
                    _ribbonService.SetButtonText(addInTabId, belnovikPanelId, panelsButtonId, _multiLanguagesService.GetString("ribbon.connected.show_panels"));
                }

                else if (isPaletteVisible) // Show panels
                {
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, panelsButtonId, Images.Ribeye_offLight);
                    _ribbonService.SetButtonText(addInTabId, belnovikPanelId, panelsButtonId, _multiLanguagesService.GetString("ribbon.connected.hide_panels"));
                }

                else  // Hide panels
                {
                    _ribbonService.SetButtonImage(addInTabId, belnovikPanelId, panelsButtonId, Images.RibeyeLight);
                    _ribbonService.SetButtonText(addInTabId, belnovikPanelId, panelsButtonId, _multiLanguagesService.GetString("ribbon.connected.show_panels"));
                }

                // Shown only in the logged-in branch, after its image and text are set.
                _ribbonService.SetButtonVisible(addInTabId, belnovikPanelId, panelsButtonId, true);
            }
            _fc1Logger.Information(FC1LoggerForWhat.UI, "UpdateRibbonPalette finish");
        }

        /// <summary>
        /// AddOrUpdate replaces an existing job with the same ID instead of adding a second one.
        /// The cron expression runs at every minute divisible by five, in UTC, for example 10:00,
        /// 10:05 and 10:10.
        /// </summary>
        public static void StartRecurringJob()
        {
            RecurringJob.AddOrUpdate(() => _fc1Logger.SendTo(), "*/5 * * * *", TimeZoneInfo.Utc);
        }
        /// <summary>
        /// Removes every recurring job found in the current Hangfire storage, not only the one
        /// added by StartRecurringJob.
        /// </summary>
        public static void StopRecuringJob()
        {
            var connection = JobStorage.Current.GetConnection();
            foreach (var recurringJob in connection.GetRecurringJobs())
            {
                RecurringJob.RemoveIfExists(recurringJob.Id);
            }
        }
        /// <summary>
        /// async void, started from the Idle handler; each await can return control to AutoCAD, so
        /// the ribbon is built only after the version dialog, if any, has closed.
        /// </summary>
        private async void OnInitialized()
        {
            _fc1Logger.Begin("OnInitialized");
            _fc1Logger.Information(FC1LoggerForWhat.UI, "Init hangfire");
            // Created before any job is scheduled, so the recurring job started below has a server
            // to run it.
            _backgroundJobServer = new BackgroundJobServer();

            // CheckVersion
            await CheckVersion();

            // Ribbon
            try
            {
                // Ribbon errors are swallowed without logging, so auto-login and the theme update
                // still run.
                InitializeRibbon();
            }
            catch { }

            // Login
            await _loginService.AutoLogin();

            // Logs are sent at once, and the five-minute job starts, only for an active logged-in
            // user.
            if (_loginService.CurrentUser != null && _loginService.CurrentUser.IsActive)
            {
                await _fc1Logger.SendTo();
                StartRecurringJob();
            }
            // UpdateRibbonTheme comes after auto-login and after the ribbon exists, because it
            // reads both the login state and the stored button IDs.
            PaletteManager.UnShow();
            UpdateRibbonTheme();
            _fc1Logger.End();
        }

        /// <summary>
        /// Returns the ribbon service's active state for the items toggle, found through the IDs
        /// stored by InitializeRibbon.
        /// </summary>
        public static bool IsButtonItemActive()
        {
            IRibbonService _ribbonService = IoC.Get<IRibbonService>();
            return _ribbonService.GetButtonIsActive(addInTabId, belnovikPanelId, seeItemsButtonId);
        }

        /// <summary>
        /// The Terminate() is the cleanup function that is the logical
        /// opposite of the Initialize() - any resources that were allocated
        /// in the Initialize() should be released in the Terminate(). This
        /// function is only called when AutoCAD is in the process of closing.
        /// Note that, unlike the other entry points, the return type of this
        /// function is void and therefore no status value is returned.
        /// </summary>
        void Autodesk.AutoCAD.Runtime.IExtensionApplication.Terminate()
        {
            // The Hangfire server is disposed before the logger is terminated; a final send is
            // then made for an active logged-in user.
            _backgroundJobServer.Dispose();
            _fc1Logger.Information(FC1LoggerForWhat.UI, "Terminate plugin");
            _fc1Logger.Terminate();
            // The send is started without being awaited, just before AutoCAD closes.
            if (_loginService.CurrentUser != null && _loginService.CurrentUser.IsActive)
            {
                _fc1Logger.SendTo();
            }
        }


    }
}
