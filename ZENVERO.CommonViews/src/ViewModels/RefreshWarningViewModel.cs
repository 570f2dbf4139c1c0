/*
 * Holds the state of a dialog listing refresh warnings. Initialize preselects an answer from each
 * warning's local and web dates, Option holds it, and Yes turns option 2 into a true DialogResult.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Caliburn.Micro;
using ZENVERO.Models.Models;
using ZENVERO.Utils.ViewModels;
using BELNOVIK.Switch.Utils;
using System.Collections.ObjectModel;

namespace ZENVERO.CommonViews.ViewModels
{
    public class RefreshWarningViewModel : ViewModelBase
    {
        public RefreshWarningViewModel(IWindowManager windowManager) : base(windowManager) { }

        private int _option;
        public int Option
        {
            get
            {
                return _option;
            }
            set
            {
                ThenOptionChange(value);
            }
        }

        void ThenOptionChange(int value)
        {
            // Negative values are ignored, but both notifications still fire.
            if (value >= 0)
            {
                _option = value;
            }
            OnPropertyChanged(nameof(Option));
            OnPropertyChanged(nameof(OptionSelected));
        }

        public bool OptionSelected
        {
            get
            {
                return (Option > 0);
            }
        }

        public ObservableCollection<RefreshWarning> ListNewInWeb { get; set; }

        public void Initialize(List<RefreshWarning> list)
        {
            ListNewInWeb = new ObservableCollection<RefreshWarning>();
            ListNewInWeb.AddRange(list);
            // Each warning maps to true when both dates are known and the local one is earlier.
            // All true gives option 2, all false gives option 1, and a mix gives 0, meaning
            // nothing chosen. An empty list gives 2, because All is true over no items.
            var list2 = list.Select(w => (w.LocalDate != null && w.WebDate != null && w.LocalDate < w.WebDate)?true:false);
            if (list2.All(c => c))
            {
                Option = 2;
            }
            else
            if (list2.All(c => !c))
            {
                Option = 1;
            }
           else Option = 0;
        }

        public void Yes()
        {
            // Only option 2 confirms; 0 and 1 both give DialogResult false.
            if (Option == 2)
                DialogResult = true;
            else DialogResult = false;
        }
    }
}
