/*
 * Backs a delete confirmation dialog: Title and Message are bound texts that notify the view only
 * on a real change, and Delete is the only action, setting DialogResult to true; this class has no
 * cancel method, so any other way of closing leaves DialogResult unchanged here.
 */
using ZENVERO.CommonViews.Views.Generic;
using ZENVERO.Utils.ViewModels;
using Caliburn.Micro;


using System.Windows;

namespace ZENVERO.CommonViews.ViewModels.Generic
{
    public class DeleteViewModel : ViewModelBase
    {

        private string _message;
        private string _title;

        public DeleteViewModel(IWindowManager windowManager)
            : base(windowManager)
        {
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

        public void Delete()
        {
            this.DialogResult = true;
        }
    }
}
