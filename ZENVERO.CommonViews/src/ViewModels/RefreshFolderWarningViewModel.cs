/*
 * Holds the state of a dialog listing folder refresh warnings. Initialize keeps only warnings
 * whose reason is not Ok and clears the choice, Option records the answer, and Yes turns that
 * answer into DialogResult.
 */
using ZENVERO.Models.Models;
using ZENVERO.Models.Models.Enums;
using BELNOVIK.Switch.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Caliburn.Micro;
using ZENVERO.Utils.ViewModels;
using System.Collections.ObjectModel;

namespace ZENVERO.CommonViews.ViewModels
{
    public class RefreshFolderWarningViewModel : ViewModelBase
    {
        public RefreshFolderWarningViewModel(IWindowManager windowManager) : base(windowManager) { }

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
            // Negative values are ignored, but both notifications still fire. OptionSelected is
            // true for any value above 0.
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

        public ObservableCollection<RefreshFolderWarning> ListErrors { get; set; }

        public void Initialize(List<RefreshFolderWarning> list)
        {
            ListErrors = new ObservableCollection<RefreshFolderWarning>();
            ListErrors.AddRange(list.Where(e => e.Reason != RefreshFolderWarningReason.Ok));
            Option = 0;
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
