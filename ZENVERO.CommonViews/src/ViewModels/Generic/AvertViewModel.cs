/*
 * Holds the text and button state of a warning dialog: Title, Message and Description are bound
 * strings, DisplayCancel says whether a cancel choice is offered, and Ok or Cancel record the
 * user's answer in DialogResult. Each setter raises a change notification only when the value
 * really differs, so assigning the same text again does not refresh the view.
 */
using ZENVERO.CommonViews.Views.Generic;
using ZENVERO.Utils.ViewModels;
using Caliburn.Micro;
using SystemWindows = System.Windows;

namespace ZENVERO.CommonViews.ViewModels.Generic
{
    public class AvertViewModel : ViewModelBase
    {
        private string _message;
        private string _title;
        private string _description;
        /// <summary>
        /// Starts as true, so the cancel choice is shown unless a caller, such as the items
        /// palette, sets it to false before showing the dialog.
        /// </summary>
        private bool _displayCancel = true;

        public AvertViewModel(IWindowManager windowManager)
            : base(windowManager)
        {
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public bool DisplayCancel
        {
            get { return _displayCancel; }
            set
            {
                if (_displayCancel != value)
                {
                    _displayCancel = value;
                    OnPropertyChanged("DisplayCancel");
                }
            }
        }

        public void Ok()
        {
            this.DialogResult = true;
        }
        /// <summary>
        /// Stores false in DialogResult, so a caller can tell an explicit refusal apart from a
        /// confirmation through Ok.
        /// </summary>
        public void Cancel()
        {
            this.DialogResult = false;
        }
    }
}
