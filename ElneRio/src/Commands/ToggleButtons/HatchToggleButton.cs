using Autodesk.Windows;
using System;
using System.Windows.Input;
using ZENVERO.Models.Models;
namespace ElneRio.Commands.ToggleButtons
{
    /// <summary>
    /// Ribbon command that is enabled only while a project with an Id is loaded; executing it does
    /// nothing.
    /// </summary>
    public class HatchToggleButton : ICommand
    {
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
        {
            return (Project.Instance != null && Project.Instance.Id != null);
        }
        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {

        }
    }
}
