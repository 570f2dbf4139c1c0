/*
 * Builds and updates the AutoCAD ribbon's tabs, panels, buttons and separators. The Add members
 * return a string. The Set and Get members address a button by its tab id, panel id and button id
 * together, so all three must match.
 */
using Autodesk.AutoCAD.Ribbon;
using System.Windows.Input;

namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces;

public interface IRibbonService
{
    /// <summary>
    /// Both button adders share one parameter list: a WPF ICommand handler, a command string and
    /// image bytes. Description, tooltip text and tooltip URL are optional and default to null, and
    /// isEnable defaults to true.
    /// </summary>
    string AddToggleCommandButton(
        string tabId,
        string pannelId,
        string text,
        ICommand commandHandler,
        string command,
        byte[] image,
        string? description = null,
        string? toolTipText = null,
        string? toolTipUrl = null,
        bool isEnable = true
    );

    string AddCommandButton(
        string tabId,
        string panelId,
        string text,
        ICommand commandHandler,
        string command,
        byte[] image,
        string? description = null,
        string? toolTipText = null,
        string? toolTipUrl = null,
        bool isEnable = true
    );
    
    string AddPanel(string tabId, string panelName);

    string AddTab(string tabId, string tabName);

    void SetButtonImage(string tabId, string pannelId, string buttonId, byte[] newImage);

    void SetButtonIsEnable(string tabId, string pannelId, string buttonId, bool isEnable);

    void SetButtonText(string tabId, string pannelId, string buttonId, string newText);

    void SetButtonToolTip(string tabId, string pannelId, string buttonId, string toolTipText, string toolTipUrl);

    void SetPanelVisibility(string tabId, string pannelId, bool isVisible);

    void Focus(string tabId);

    void SetButtonIsActive(string tabId, string pannelId, string buttonId, bool isActive);
    
    void SetButtonVisible(string tabId, string pannelId, string buttonId, bool visible);

    bool GetButtonIsActive(string tabId, string pannelId, string buttonId);

    /// <summary>
    /// This overload takes the RibbonCommandButton itself instead of its three ids.
    /// </summary>
    void SetButtonImage(RibbonCommandButton button, byte[] newImage);

    string AddSeparator(string tabId, string pannelId);
}
