/*
 * Adds tabs, panels, command buttons and separators to the AutoCAD ribbon reached through
 * ComponentManager.Ribbon, and later finds them again by id to change their image, text, tooltip,
 * enabled state, check state or visibility. Ids are built from the part of the tab id before its
 * first dot, an upper-cased name and the owner's current child count plus one. Each Add method
 * returns that id, so callers add a tab, then panels, then buttons, and keep the returned ids for
 * later edits. Lookups go tab, then panel, then item, and stop quietly with null or no change when
 * any step is missing.
 */
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Autodesk.Private.Windows;
using System.Windows.Controls;

namespace ZENVERO.Acad.BusinessLogic.Services
{
    /// <summary>
    /// Holds no fields of its own: every change is made on the live ribbon, so each lookup sees
    /// what earlier calls added.
    /// </summary>
    public class RibbonService : IRibbonService
    {
        private RibbonCommandButton CreateCommandButton(string buttonId, ICommand commandHandler, string commandParameter, string text, byte[] image, string description = null, string toolTipText = null, string toolTipUrl = null, bool isEnable = true, bool toggle = false)
        {
            // creates a command button for ribbon
            var imgConv = new ImageSourceConverter();
            // Decodes the encoded image bytes into a bitmap, which serves as both the small and
            // the large image below.
            var bitMap = (BitmapSource)imgConv.ConvertFrom(image);

            // MenuMacroId reuses the generated button id, and the Large size with vertical
            // orientation puts the text under the image.
            var sizeRibbonButton = new RibbonCommandButton
            {
                Id = buttonId,
                Text = text,
                Image = bitMap,
                LargeImage = bitMap,
                Description = description,
                Size = RibbonItemSize.Large,
                GroupLocation = RibbonItemGroupLocation.Last,
                KeyTip = "",
                MenuMacroId = buttonId,
                Orientation = Orientation.Vertical,
                ShowText = true,
                IsEnabled = isEnable
            };

            // A toggle button is made two-state checkable, which lets SetButtonIsActive and
            // GetButtonIsActive work with its IsChecked value.
            if (toggle)
            {
                sizeRibbonButton.IsCheckable = true;
                sizeRibbonButton.IsThreeState = false;
            }

            // A supplied handler receives the command string as its parameter; without one, the
            // button runs an AutoCAD command macro instead.
            if (commandHandler != null)
            {
                sizeRibbonButton.CommandHandler = commandHandler;
                sizeRibbonButton.CommandParameter = commandParameter;
            }
            else
            {
                // The two U+0003 (Ctrl+C) characters cancel any running command, as in AutoCAD
                // menu macros, and then the underscore-prefixed command name follows.
                sizeRibbonButton.Macro = $"\u0003\u0003_{commandParameter}";
                // The button is set as its own handler, so a click runs the Macro set above.
                sizeRibbonButton.CommandHandler = sizeRibbonButton;
            }
            var toolTip = new RibbonToolTip();
            toolTip.Content = toolTipText;
            // The tooltip title is the button text in upper case; a null text throws a
            // NullReferenceException here.
            toolTip.Title = text.ToUpper();
            // A null, empty or relative URL fails TryCreate, so the tooltip then gets no help
            // link.
            if (Uri.TryCreate(toolTipUrl, UriKind.Absolute, out Uri uri))
            {
                toolTip.HelpSource = uri;
            }
            sizeRibbonButton.ToolTip = toolTip;

            return sizeRibbonButton;
        }

        public string AddSeparator(string tabId, string pannelId)
        {
            var panel = GetPannel(tabId, pannelId);
            if (panel == null)
            {
                return null;
            }

            // For tab id "ZEN.TAB" and a panel that already holds 3 items, the id becomes
            // "ZEN.SEP_BUTTON_4"; a tab id without a dot is used whole.
            var separatorId = $"{tabId.Split('.')[0]}{'.'}SEP_BUTTON_{panel.Source.Items.Count + 1}";

            var separatorButton = new RibbonSeparator
            {
                Id = separatorId,
                SeparatorStyle = RibbonSeparatorStyle.Line,
            };

            panel.Source.Items.Add(separatorButton);

            return separatorId;
        }

        public string AddToggleCommandButton(string tabId, string pannelId, string text, ICommand commandHandler, string command, byte[] image, string description = null, string toolTipText = null, string toolTipUrl = null, bool isEnable = true)
        {
            string buttonId = null;

            var panel = GetPannel(tabId, pannelId);
            if (panel != null)
            {
                // For tab id "ZEN.TAB", text "Draw" and 2 existing items, the id becomes
                // "ZEN.DRAW_BUTTON_3"; the method returns null when the panel is not found.
                buttonId = $"{tabId.Split('.')[0]}{'.'}{text.ToUpper()}_BUTTON_{panel.Source.Items.Count + 1}";
                var sizeRibbonButton = CreateCommandButton(buttonId, commandHandler, command, text, image, description, toolTipText, toolTipUrl, isEnable, toggle: true);
                panel.Source.Items.Add(sizeRibbonButton);
            }

            return buttonId;
        }

        public string AddCommandButton(string tabId, string panelId, string text, ICommand commandHandler, string command, byte[] image, string description = null, string toolTipText = null, string toolTipUrl = null, bool isEnable = true)
        {
            string buttonId = null;

            var panel = GetPannel(tabId, panelId);
            if (panel != null)
            {
                buttonId = $"{tabId.Split('.')[0]}{'.'}{text.ToUpper()}_BUTTON_{panel.Source.Items.Count + 1}";
                var sizeRibbonButton = CreateCommandButton(buttonId, commandHandler, command, text, image, description, toolTipText, toolTipUrl, isEnable);
                panel.Source.Items.Add(sizeRibbonButton);
            }

            return buttonId;
        }

        public string AddPanel(string tabId, string panelName)
        {
            string panelId = null;
            var ribbonTab = GetRibbonTabById(tabId);
            if (ribbonTab != null)
            {
                // For tab id "ZEN.TAB", panel name "Tools" and 1 existing panel, the id becomes
                // "ZEN.TOOLS_PANEL_2", and that id is what the panel lookups match against.
                panelId = $"{tabId.Split('.')[0]}{'.'}{panelName.ToUpper()}_PANEL_{ribbonTab.Panels.Count + 1}";
                var panel = new RibbonPanel
                {
                    Source = new RibbonPanelSource
                    {
                        Id = panelId,
                        Title = panelName
                    }
                };

                ribbonTab.Panels.Add(panel);
            }

            return panelId;
        }

        /// <summary>
        /// Returns the given tab id even when no ribbon exists and nothing was added.
        /// </summary>
        public string AddTab(string tabId, string tabName)
        {
            var ribbonControl = ComponentManager.Ribbon;

            if (ribbonControl != null)
            {
                var newRibbonTab = new RibbonTab
                {
                    Id = tabId,
                    Name = tabName,
                    Title = tabName
                };

                ribbonControl.Tabs.Add(newRibbonTab);
            }

            return tabId;
        }

        /// <summary>
        /// Returns null if the tab, the panel or the item is missing, which the public setters
        /// treat as "do nothing".
        /// </summary>
        private RibbonItem GetButton(string tabId, string pannelId, string buttonId)
        {
            RibbonItem button = null;

            RibbonTab ribbonTab = GetRibbonTabById(tabId);
            if (ribbonTab != null)
            {
                var pannel = GetPannelById(ribbonTab, pannelId);
                if (pannel != null)
                {
                    button = GetItemById(pannel, buttonId);
                }
            }

            return button;
        }

        private RibbonItem GetItemById(RibbonPanel ribbonPanel, string buttonId)
        {
            RibbonItem selectedItem = null;

            if (ribbonPanel.Source.Items != null)
            {
                // The id match ignores case, and the first matching item wins.
                selectedItem = ribbonPanel.Source.Items.FirstOrDefault(item => item.Id.Equals(buttonId, StringComparison.OrdinalIgnoreCase));
            }

            return selectedItem;
        }

        private RibbonPanel GetPannel(string tabId, string pannelId)
        {
            RibbonPanel panel = null;

            RibbonTab ribbonTab = GetRibbonTabById(tabId);
            if (ribbonTab != null)
            {
                panel = GetPannelById(ribbonTab, pannelId);
            }

            return panel;
        }

        private RibbonPanel GetPannelById(RibbonTab ribbonTab, string pannelId)
        {
            // Panels are matched on their source id, ignoring case; the first match wins.
            return ribbonTab.Panels.FirstOrDefault(panel => panel.Source.Id.Equals(pannelId, StringComparison.OrdinalIgnoreCase));
        }

        private RibbonTab GetRibbonTabById(string tabId)
        {
            RibbonTab tab = null;

            RibbonControl ribbonControl = ComponentManager.Ribbon;
            if (ribbonControl != null)
            {
                // Before the ribbon exists, ComponentManager.Ribbon is null and this lookup
                // returns null.
                tab = ribbonControl.FindTab(tabId);
            }

            return tab;
        }

        /// <summary>
        /// Changes only LargeImage, the one these large buttons display; the small Image keeps the
        /// bitmap set at creation.
        /// </summary>
        public void SetButtonImage(RibbonCommandButton button, byte[] newImage)
        {
            var imgConv = new ImageSourceConverter();
            // The button is not checked for null here, unlike in the id-based overload.
            button.LargeImage = (BitmapSource)imgConv.ConvertFrom(newImage);
        }

        public void SetButtonImage(string tabId, string pannelId, string buttonId, byte[] newImage)
        {
            var button = GetButton(tabId, pannelId, buttonId);
            if (button != null)
            {
                var imgConv = new ImageSourceConverter();
                button.LargeImage = (BitmapSource)imgConv.ConvertFrom(newImage);
            }
        }

        public void SetButtonIsEnable(string tabId, string pannelId, string buttonId, bool isEnable)
        {
            var button = GetButton(tabId, pannelId, buttonId);
            if (button != null)
            {
                button.IsEnabled = isEnable;
            }
        }

        public void SetButtonIsActive(string tabId, string pannelId, string buttonId, bool isActive)
        {
            // A null result casts without error, but an item of another type, such as a separator,
            // throws InvalidCastException.
            RibbonCommandButton button = (RibbonCommandButton)GetButton(tabId, pannelId, buttonId);
            if (button != null)
            {
                button.IsChecked = isActive;
            }
        }

        public bool GetButtonIsActive(string tabId, string pannelId, string buttonId)
        {
            // Reports true only when the item is found, checked and visible, so a hidden checked
            // button reads as inactive.
            RibbonToggleButton button = (RibbonToggleButton)GetButton(tabId, pannelId, buttonId);
            return button != null && button.IsChecked && button.IsVisible;
        }

        public void SetButtonText(string tabId, string pannelId, string buttonId, string newText)
        {
            var button = GetButton(tabId, pannelId, buttonId);
            if (button != null)
            {
                button.Text = newText;
            }
        }

        public void SetButtonToolTip(string tabId, string pannelId, string buttonId, string toolTipText, string toolTipUrl)
        {
            var button = GetButton(tabId, pannelId, buttonId);
            if (button != null)
            {
                var toolTip = new RibbonToolTip();
                toolTip.Content = toolTipText;
                // The title comes from the button's current text, so calling SetButtonText first
                // gives the tooltip the new title.
                toolTip.Title = button.Text.ToUpper();
                // As at creation, a missing or relative URL leaves the tooltip without a help
                // link.
                if (Uri.TryCreate(toolTipUrl, UriKind.Absolute, out Uri uri))
                {
                    toolTip.HelpSource = uri;
                }

                button.ToolTip = toolTip;
            }
        }

        public void SetPanelVisibility(string tabId, string pannelId, bool isVisible)
        {
            RibbonPanel panel = GetPannel(tabId, pannelId);

            if (panel != null)
            {
                // Hides or shows the whole panel and all its items together.
                panel.IsVisible = isVisible;
            }
        }

        public void Focus(string tabId)
        {
            var ribbonControl = ComponentManager.Ribbon;
            // If the tab is not found, the active tab is set to null.
            RibbonTab ribbonTab = GetRibbonTabById(tabId);
            if (ribbonControl != null)
            {
                ribbonControl.ActiveTab = ribbonTab;
            }
        }

        public void SetButtonVisible(string tabId, string pannelId, string buttonId, bool visible)
        {
            var button = GetButton(tabId, pannelId, buttonId);
            if (button != null)
            {
                // A hidden button also makes GetButtonIsActive return false.
                button.IsVisible = visible;
            }
        }
    }
}
