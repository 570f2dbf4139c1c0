/*
 * Adapts the shared items palette to AutoCAD. The constructor subscribes to event manager
 * notifications; their handlers refresh the browser view model reference and then run the base
 * class's change logic. Saved observations and position requests are passed on to the drawing
 * service. UpdateTheme sets the palette's colour properties for the dark or light theme, and
 * chooses the dark background pair by AutoCAD version.
 */
using Autodesk.AutoCAD.Runtime;
using Caliburn.Micro;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.CommonViews.ViewModels.Palettes;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;
using System;

namespace ElneRio.ViewModels.Palettes
{
    public class ItemsPaletteViewModel : ItemsPaletteViewModelBase
    {
        private readonly IDrawingService _drawingService;
        /// <summary>
        /// Both versions are read once, at construction. UpdateTheme compares them component by
        /// component, so a major version of 24 selects the first dark pair and a major version of
        /// 22 selects the second.
        /// </summary>
        private readonly Version _currentVersion = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version;
        private readonly Version _acad2020 = new(23, 1, 0, 0);

        public ItemsPaletteViewModel(
            IWindowManager windowManager,
            ILoginService loginService,
            IMediaService mediaService,
            IContextService contextService,
            IPluginContextService pluginContextService,
            IFC1Logger fc1Logger,
            IObservationService observationService,
            IMultiLanguagesService multiLanguagesService
            )
            : base(
                windowManager,
                loginService,
                mediaService,
                contextService,
                pluginContextService,
                fc1Logger,
                observationService,
                multiLanguagesService
                )
        {
            // The events are reached through the type name, so once subscribed they hold a
            // reference to this instance.
            AcadEventManager.ObservationChangedEvent += new EventHandler(ObservationChangedSub);
            AcadEventManager.FormInstanceChangedEvent += new EventHandler(FormInstanceChangedSub);

            this._drawingService = IoC.Get<IDrawingService>();
        }

        /// <summary>
        /// The browser model is fetched again on each event before the base handler runs, so the
        /// base logic sees the current browser palette instance. Because the method is async void,
        /// exceptions after the await do not return to the code that raised the event.
        /// </summary>
        public async void ObservationChangedSub(object sender, EventArgs e)
        {
            this.browserviewModel = PaletteManager.GetBrowserModelInstance();
            await ObservationChanged(sender, e);
        }

        public async void FormInstanceChangedSub(object sender, EventArgs e)
        {
            this.browserviewModel = PaletteManager.GetBrowserModelInstance();
            await FormInstanceChanged(sender, e);
        }

        /// <summary>
        /// The base class calls this hook when an observation is saved, and the drawing service
        /// updates the item's layer for that observation.
        /// </summary>
        public override void RaiseEventObservationSaved(Observation observation)
        {
            this._drawingService.ChangeItemLayer(observation);
        }

        /// <summary>
        /// The list of doubles comes straight from the drawing service's ChangeItemPosition for
        /// this observation.
        /// </summary>
        public override System.Collections.Generic.List<double> GetObservationPosition(Observation observation)
        {
            return this._drawingService.ChangeItemPosition(observation);
        }

        public override void UpdateTheme(bool isDarkTheme)
        {
            if (isDarkTheme)
            {
                if (this._currentVersion >= this._acad2020)
                {
                    BackgroundTabColor = "#222933";
                    BackgroundColor = "#3b4453";
                }
                else
                {
                    BackgroundTabColor = "#383838";
                    BackgroundColor = "#FF5C5C5C";
                }
                this.BackgroundOverColor = "#323644";
                this.TextColor = "#CED2D8";
                this.TitleColor = "#FFFFFF";
                this.RectangleBackColor = "#4CFFFFFF";
                this.BackgroundModuleColor = "#414C5A";
                this.BackgroundModuleBorderColor = "#14637381";
                this.SeparatorColor = "#172134";
            }
            else
            {
                this.BackgroundTabColor = "#B3B3B3";
                this.BackgroundColor = "#F0F0F0";
                this.TitleColor = "#071D49";
                this.TextColor = "#848F9D";
                this.BackgroundOverColor = "#D1D2D6";
                this.RectangleBackColor = "#4CFFFFFF";
                this.BackgroundModuleColor = "#E5E5E5";
                this.BackgroundModuleBorderColor = "#14637381";
                this.SeparatorColor = "#CED2D8";
            }

            // IsDarkTheme is set only after all colours, and its change notification is raised
            // explicitly.
            this.IsDarkTheme = isDarkTheme;
            OnPropertyChanged(nameof(IsDarkTheme));
        }
    }
}
