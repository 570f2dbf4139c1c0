/*
 * Code-behind for a text prompt window that puts focus in InputBox each time the window is
 * activated, so the user can type at once.
 */
using System;
using System.Windows;

namespace ZENVERO.CommonViews.Views.Generic
{
    /// <summary>
    /// Logique d'interaction pour GetTextView.xaml
    /// </summary>
    public partial class GetTextView : Window
    {
        public GetTextView()
        {
            InitializeComponent();
        }

        private void GetTextView_OnActivated(object sender, EventArgs e)
        {
            InputBox.Focus();
        }
    }
}
