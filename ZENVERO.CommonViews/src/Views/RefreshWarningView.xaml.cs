/*
 * Mirrors the source list's vertical scroll offset onto RB1 and RB2 by locating the ScrollViewer
 * inside each, so the three lists move together.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZENVERO.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for RefreshWarningView.xaml
    /// </summary>
    public partial class RefreshWarningView : Window
    {
        public RefreshWarningView()
        { 
            InitializeComponent();
        }

        private void ListView0_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var verticalOffset = e.VerticalOffset;
            var linkedListBox = FindScrollViewer(RB1);
            // Each linked list is located again on every scroll event; a list without a
            // ScrollViewer is skipped.
            linkedListBox?.ScrollToVerticalOffset(verticalOffset);
            linkedListBox = FindScrollViewer(RB2);
            linkedListBox?.ScrollToVerticalOffset(verticalOffset);
        }
        /// <summary>
        /// Checks the element first and then its visual children recursively in order, stopping at
        /// the first ScrollViewer found; returns null if the subtree has none.
        /// </summary>
        private ScrollViewer FindScrollViewer(DependencyObject d)
        {
            if (d is ScrollViewer)
                return d as ScrollViewer;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++)
            {
                ScrollViewer sv = FindScrollViewer(VisualTreeHelper.GetChild(d, i));
                if (sv != null) return sv;
            }

            return null;
        }

    }
}
