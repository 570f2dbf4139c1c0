// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Windows.Input;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>A ribbon button that runs its Macro as a command of the active document when it is its own handler.</summary>
    public class RibbonCommandButton : RibbonToggleButton, ICommand
    {
        public string Macro { get; set; }
        public string MenuMacroId { get; set; }
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => IsEnabled;
        public void Execute(object parameter) =>
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.SendStringToExecute(Macro ?? "", true, false, true);
    }
}
