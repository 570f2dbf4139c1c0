/*
 * Backs the tools palette. Buttons send AutoCAD commands to the active drawing through
 * LaunchCommand, chiefly FZFILLCOLOR with a fixed RGB triplet for each zone category. UpdateTheme
 * sets the colour properties for the dark or light theme. Each property setter raises a change
 * notification so bound views update.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Caliburn.Micro;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;
using ZENVERO.Utils.ViewModels;
using System;
using System.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ElneRio.ViewModels.Palettes
{
    public class ToolsPaletteViewModel : ViewModelBase
    {
        private bool _isZoningDrawing;
        /// <summary>
        /// Read once when the view model is created; UpdateTheme compares it with _acad2020.
        /// </summary>
        private readonly Version _currentVersion = Application.Version;
        private readonly Version _acad2020 = new(23, 1, 0, 0);

        public ToolsPaletteViewModel(IWindowManager windowManager) : base(windowManager)
        {
        }

        public bool IsZoningDrawing
        {
            get => _isZoningDrawing;
            // Raises the notification on every assignment, even when the value does not change;
            // the theme properties below behave the same way.
            set
            {
                _isZoningDrawing = value;
                OnPropertyChanged(nameof(IsZoningDrawing));
            }
        }

        /// <summary>
        /// Queues command text on the active document, and does nothing when there is no active
        /// document. When an implied selection exists, the text is sent as is; otherwise two \x03
        /// characters are placed in front. The ._ prefix and the trailing space follow AutoCAD
        /// command-line syntax, and the space ends the input.
        /// </summary>
        public static void LaunchCommand(string command)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                var value = doc.Editor.SelectImplied().Status == PromptStatus.OK ? string.Format("._{0} ", command) : string.Format("\x03\x03._{0} ", command);
                // The flags ask AutoCAD to activate the document, not to wrap up an inactive one,
                // and to echo the command. The string is queued, so it runs after the current call
                // returns.
                doc.SendStringToExecute(value, true, false, true);
            }
        }

        #region PALETTE FILL COLOR

        /// <summary>
        /// Each fill button passes its category's RGB triplet as the FZFILLCOLOR argument; ROOF and
        /// ELEVATION send the same triplet.
        /// </summary>
        public void FillColor_PRINCIPAL_Click()
        {
            // Example: with an implied selection present, this sends "._FZFILLCOLOR 76,171,242 "
            // to the active document.
            LaunchCommand("FZFILLCOLOR 76,171,242");
        }

        public void FillColor_SECONDARY_Click()
        {
            LaunchCommand("FZFILLCOLOR 255,128,41");
        }

        public void FillColor_CIRCULATION_Click()
        {
            LaunchCommand("FZFILLCOLOR 132,143,157");
        }

        public void FillColor_STAIRCASE_Click()
        {
            LaunchCommand("FZFILLCOLOR 235,187,28");
        }

        public void FillColor_EXTERIOR_Click()
        {
            LaunchCommand("FZFILLCOLOR 73,203,12");
        }

        public void FillColor_ROOF_Click()
        {
            LaunchCommand("FZFILLCOLOR 233,79,61");
        }

        public void FillColor_ELEVATION_Click()
        {
            LaunchCommand("FZFILLCOLOR 233,79,61");
        }

        #endregion PALETTE FILL COLOR

        #region Theme

        private string _backgroundTabColor;
        private string _backgroundColor;
        private string _titleColor;
        private string _textColor;
        private string _backgroundOverColor;

        public string BackgroundTabColor
        {
            get => _backgroundTabColor;
            set
            {
                _backgroundTabColor = value;
                OnPropertyChanged(nameof(BackgroundTabColor));
            }
        }

        public string BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                _backgroundColor = value;
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }

        public string BackgroundOverColor
        {
            get => _backgroundOverColor;
            set
            {
                _backgroundOverColor = value;
                OnPropertyChanged(nameof(BackgroundOverColor));
            }
        }

        public string TitleColor
        {
            get => _titleColor;
            set
            {
                _titleColor = value;
                OnPropertyChanged(nameof(TitleColor));
            }
        }

        public string TextColor
        {
            get => _textColor;
            set
            {
                _textColor = value;
                OnPropertyChanged(nameof(TextColor));
            }
        }

        /// <summary>
        /// In the dark theme, the tab and background pair is picked by comparing the AutoCAD
        /// version with _acad2020. In both themes, titles and text share one colour.
        /// </summary>
        public void UpdateTheme(bool isDarkTheme)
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
                this.TextColor = "#FFFFFF";
                this.TitleColor = "#FFFFFF";
            }
            else
            {
                this.BackgroundTabColor = "#B3B3B3";
                this.BackgroundColor = "#F0F0F0";
                this.TitleColor = "#071D49";
                this.TextColor = "#071D49";
                this.BackgroundOverColor = "#D1D2D6";
            }

            // IsDarkTheme is an auto-property with no notification of its own, so UpdateTheme
            // raises its change notification after setting it.
            this.IsDarkTheme = isDarkTheme;
            OnPropertyChanged(nameof(IsDarkTheme));
        }

        public bool IsDarkTheme { get; set; }

        #endregion Theme
    }
}
