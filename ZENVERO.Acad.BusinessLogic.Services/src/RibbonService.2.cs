/*
 * Builds and updates the AutoCAD ribbon: it creates tabs, panels inside them, and command buttons,
 * toggle buttons and separators inside panels, and later finds those items again by id to change
 * their image, text, tooltip, enabled, checked or visible state. Each Add method returns the id it
 * assigned, or null when the parent tab or panel is not found, and later lookups need that id. A
 * tab must exist before its panels are added, and a panel before its buttons. Every lookup starts
 * from ComponentManager.Ribbon, so nothing is found or added while that ribbon is null.
 */
using Autodesk.AutoCAD.Ribbon;
using System;
using System.Linq;
using System.ComponentModel;
using Autodesk.Private.Windows;
using Autodesk.Windows;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Controls;

namespace ZENVERO.Acad.BusinessLogic.Services
{
    public class RibbonService : IRibbonService
    {
        /// <summary>
        /// Builds a large vertical button whose small and large images are the same bitmap, decoded
        /// from the encoded image bytes by ImageSourceConverter. Both the Id and the MenuMacroId
        /// are set to buttonId.
        /// </summary>
        private RibbonCommandButton CreateCommandButton(
            string buttonId,
            System.Windows.Input.ICommand commandHandler, 
            string commandParameter,
            string text,
            byte[] image, 
            string description = null, 
            string toolTipText = null, 
            string toolTipUrl = null,
            bool isEnable = true,
            bool toggle = false)
        {
            ImageSourceConverter imageConverter = new ImageSourceConverter();
            BitmapSource imageSource = (BitmapSource)imageConverter.ConvertFrom(image);

            RibbonCommandButton commandButton = new RibbonCommandButton()
            {
                Id = buttonId,
                Text = text,
                Image = imageSource,
                LargeImage = imageSource,
                Description = description,
                Size = RibbonItemSize.Large,
                GroupLocation = RibbonItemGroupLocation.Last,
                KeyTip = "",
                MenuMacroId = buttonId,
                Orientation = Orientation.Vertical,
                ShowText = true,
                IsEnabled = isEnable
            };

            // A toggle button is made checkable with only two states, which SetButtonIsActive and
            // GetButtonIsActive later read and set.
            if (toggle)
            {
                commandButton.IsCheckable = true;
                commandButton.IsThreeState = false;
            }

            // With a handler, the command string goes to that handler as its parameter. Without
            // one, the button acts as its own handler and runs a macro instead.
            if (commandHandler != null)
            {
                commandButton.CommandHandler = commandHandler;
                commandButton.CommandParameter = commandParameter;
            }
            else
            {
                // The macro sends two Ctrl+C characters, which cancel any running command, and
                // then the command name with an underscore prefix. For command "LINE" the macro is
                // ^C^C_LINE.
                commandButton.Macro = "\x3" + "\x3" + "_" + commandParameter;
                commandButton.CommandHandler = commandButton;
            }

            // The tooltip title is the button text in upper case, so "Run" shows the title "RUN".
            RibbonToolTip commandToolTip = new RibbonToolTip
            {
                Content = toolTipText,
                Title = text.ToUpper()
            };

            // Uri.TryCreate returns false for a null, relative or malformed URL, so the tooltip
            // then simply has no help link.
            if (Uri.TryCreate(toolTipUrl, UriKind.Absolute, out var uriResult))
            {
                commandToolTip.HelpSource = uriResult;
            }
            commandButton.ToolTip = commandToolTip;
               
            return commandButton;
        }

        public string AddSeparator(string tabId, string pannelId)
        {
            RibbonPanel pannel = GetPannel(tabId, pannelId);
            if (pannel == null)
            {
                return null;
            }
            // Same id scheme as buttons: the part of tabId before the first dot, a dot, then a
            // per-panel counter. For tabId "ABC.Main" and a panel holding 3 items the id is
            // "ABC.SEP_BUTTON_4". GetPannel returns null for an unknown tab or panel, and this
            // method then returns null.
            string buttonId = $"{$"{tabId.Split('.')[0]}{'.'}"}SEP_BUTTON_{pannel.Source.Items.Count + 1}";
            var commandButton = new RibbonSeparator()
            {
                Id = buttonId,
                SeparatorStyle = RibbonSeparatorStyle.Line
            };
            pannel.Source.Items.Add(commandButton);

            return buttonId;
        }

        /// <summary>
        /// Works like AddCommandButton, except that the button it creates is checkable.
        /// </summary>
        public string AddToggleCommandButton(string tabId, string pannelId, string text, System.Windows.Input.ICommand commandHandler, string command, byte[] image, string description = null, string toolTipText = null, string toolTipUrl = null, bool isEnable = true)
        {
            string buttonId = null;
            RibbonPanel pannel = GetPannel(tabId, pannelId);
            if (pannel != null)
            {
                // The id is the part of tabId before the first dot, a dot, the upper-cased text,
                // and a counter based on the panel's item count. For tabId "ABC.Main", text "Run"
                // and an empty panel, the id is "ABC.RUN_BUTTON_1". A tabId with no dot is used
                // whole, so "MAIN" gives "MAIN.RUN_BUTTON_1".
                buttonId = $"{$"{tabId.Split('.')[0]}{'.'}"}{text.ToUpper()}_BUTTON_{pannel.Source.Items.Count + 1}";
                var commandButton = CreateCommandButton(buttonId, commandHandler, command, text, image, description, toolTipText, toolTipUrl, isEnable, true);
                pannel.Source.Items.Add(commandButton);
            }

            return buttonId;
        }

        /// <summary>
        /// Returns null, and adds nothing, when the tab or panel cannot be found. Otherwise it
        /// returns the new id, which is needed for every later change to the button.
        /// </summary>
        public string AddCommandButton(string tabId, string panelId, string text, System.Windows.Input.ICommand commandHandler, string command, byte[] image, string description = null, string toolTipText = null, string toolTipUrl = null, bool isEnable = true)
        {
            string buttonId = null;
            RibbonPanel pannel = GetPannel(tabId, panelId);
            if (pannel != null)
            {
                buttonId = $"{$"{tabId.Split('.')[0]}{'.'}"}{text.ToUpper()}_BUTTON_{pannel.Source.Items.Count + 1}";
                var commandButton = CreateCommandButton(buttonId, commandHandler, command, text, image, description, toolTipText, toolTipUrl, isEnable);
                pannel.Source.Items.Add(commandButton);
            }

            return buttonId;
        }

        public string AddPanel(string tabId, string panelName)
        {
            string pannelId = null;
            RibbonTab tab = GetRibbonTabById(tabId);
            if (tab != null)
            {
                // The counter is based on the tab's panel count. For tabId "ABC.Main", panel name
                // "Tools" and a tab that already holds 2 panels, the id is "ABC.TOOLS_PANEL_3".
                // The panel's title keeps the name's original case.
                pannelId = $"{$"{tabId.Split('.')[0]}{'.'}"}{panelName.ToUpper()}_PANEL_{tab.Panels.Count + 1}";
                var pannel = new RibbonPanel
                {
                    Source = new RibbonPanelSource()
                    {
                        Id = pannelId,
                        Title = panelName
                    }
                };
                tab.Panels.Add(pannel);
            }
            return pannelId;
        }

        /// <summary>
        /// The caller supplies the tab id, and the method returns it unchanged even when there is
        /// no ribbon and no tab was added.
        /// </summary>
        public string AddTab(string tabId, string tabName)
        {
            var ribbonControl = ComponentManager.Ribbon;
            if (ribbonControl != null)
            {
                RibbonTab ribbonTab = new RibbonTab
                {
                    Id = tabId,
                    Name = tabName,
                    Title = tabName
                };
                ribbonControl.Tabs.Add(ribbonTab);
            }
            return tabId;
        }

        /// <summary>
        /// Resolves an item in three steps: the tab, then the panel inside it, then the item inside
        /// that panel. It returns null as soon as any step finds nothing.
        /// </summary>
        private RibbonItem GetButton(string tabId, string pannelId, string buttonId)
        {
            RibbonItem button = null;
            RibbonTab tab = GetRibbonTabById(tabId);
            if (tab != null)
            {
                RibbonPanel pnl = GetPannelById(tab, pannelId);
                if (pnl != null)
                {
                    button = GetItemById(pnl, buttonId);
                }
            }
            return button;
        }

        /// <summary>
        /// Matches ids case-insensitively and returns the first matching item, so ids that differ
        /// only in case cannot be told apart.
        /// </summary>
        private RibbonItem GetItemById(RibbonPanel ribbonPanel, string buttonId)
        {
            RibbonItem item = null;
            if (ribbonPanel.Source.Items != null)
                item = ribbonPanel.Source.Items.FirstOrDefault(item => item.Id.Equals(buttonId, StringComparison.OrdinalIgnoreCase));
            return item;
        }

        private RibbonPanel GetPannel(string tabId, string pannelId)
        {
            RibbonPanel pannel = null;
            RibbonTab tab = GetRibbonTabById(tabId);
            if (tab != null)
            {
                pannel = GetPannelById(tab, pannelId);
            }
            return pannel;
        }

        /// <summary>
        /// Compares against the panel source's Id, which is the id that AddPanel assigns and
        /// returns.
        /// </summary>
        private RibbonPanel GetPannelById(RibbonTab ribbonTab, string pannelId)
        {
            return ribbonTab.Panels.FirstOrDefault(panel => panel.Source.Id.Equals(pannelId, StringComparison.OrdinalIgnoreCase)); ;
        }

        private RibbonTab GetRibbonTabById(string tabId)
        {
            RibbonTab tab = null;
            var ribbonControl = ComponentManager.Ribbon;
            if (ribbonControl != null)
            {
                tab = ribbonControl.FindTab(tabId);
            }
            return tab;
        }

        /// <summary>
        /// Replaces only LargeImage. The small Image set at creation keeps its old bitmap.
        /// </summary>
        public void SetButtonImage(RibbonCommandButton button, byte[] newImage)
        {
            ImageSourceConverter imageConverter = new ImageSourceConverter();
            button.LargeImage = (BitmapSource)imageConverter.ConvertFrom(newImage);
        }

        /// <summary>
        /// Like the overload above, this updates only LargeImage, and it does nothing when the
        /// button cannot be found.
        /// </summary>
        public void SetButtonImage(string tabId, string pannelId, string buttonId, byte[] newImage)
        {
            var button = GetButton(tabId, pannelId, buttonId);
            if (button != null)
            {
                ImageSourceConverter imageConverter = new ImageSourceConverter();
                button.LargeImage = (BitmapSource)imageConverter.ConvertFrom(newImage);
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

        /// <summary>
        /// Sets the checked state that CreateCommandButton enables for toggle buttons.
        /// </summary>
        public void SetButtonIsActive(string tabId, string pannelId, string buttonId, bool isActive)
        {
            var button = (RibbonCommandButton)GetButton(tabId, pannelId, buttonId);
            if (button != null)
            {
                button.IsChecked = isActive;
            }
        }

        /// <summary>
        /// Returns true only when the item is found and is both checked and visible. A hidden but
        /// checked button counts as inactive.
        /// </summary>
        public bool GetButtonIsActive(string tabId, string pannelId, string buttonId)
        {
            var button = (RibbonToggleButton)GetButton(tabId, pannelId, buttonId);
            return (button != null && (button.IsChecked && button.IsVisible));
        }

        public void SetButtonText(string tabId, string pannelId, string buttonId, string newText)
        {
            var button = GetButton(tabId, pannelId, buttonId);
            if (button != null)
            {
                button.Text = newText;
            }
        }

        /// <summary>
        /// The new tooltip takes its title from the button's current text, so it matches a change
        /// made earlier through SetButtonText.
        /// </summary>
        public void SetButtonToolTip(string tabId, string pannelId, string buttonId, string toolTipText, string toolTipUrl)
        {
            var button = GetButton(tabId, pannelId, buttonId);
            if (button != null)
            {
                RibbonToolTip commandToolTip = new RibbonToolTip
                {
                    Content = toolTipText,
                    Title = button.Text.ToUpper()
                };

                if (Uri.TryCreate(toolTipUrl, UriKind.Absolute, out var uriResult))
                {
                    commandToolTip.HelpSource = uriResult;
                }
                button.ToolTip = commandToolTip;
            }
        }

        public void SetPanelVisibility(string tabId, string pannelId, bool isVisible)
        {
            var pannel = GetPannel(tabId, pannelId);
            if (pannel != null)
            {
                pannel.IsVisible = isVisible;
            }
        }

        /// <summary>
        /// An unknown tabId gives a null tab, and that null is still assigned as the active tab
        /// whenever the ribbon exists.
        /// </summary>
        public void Focus(string tabId)
        {
            var ribbonControl = ComponentManager.Ribbon;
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
                button.IsVisible = visible;
            }
        }
    }
}
