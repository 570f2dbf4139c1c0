/*
 * Prompts for one piece of text under a caller-set Title: the view edits NewText, and Done closes
 * the dialog with true, after which the caller reads NewText.
 */
using Caliburn.Micro;
using ZENVERO.Utils.ViewModels;

namespace ZENVERO.CommonViews.ViewModels.Generic
{
    public class GetTextViewModel : ViewModelBase
    {
        string _newText;
        string _title;

        public GetTextViewModel(IWindowManager windowManager) :
            base(windowManager)
        {
        }

        public string NewText
        {
            get { return _newText; }
            set
            {
                // Notifies only on a real change, so rebinding the same text raises nothing.
                if (value != _newText)
                {
                    _newText = value;
                    OnPropertyChanged("NewText");
                }
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }


        public void Done()
        {
            DialogResult = true;
        }
    }
}
