/*
 * Side menu control that makes a new SideMenuViewModel its own data context. It re-raises its
 * inner selection change as a plain SelectionChanged event, passing on the original sender and
 * SelectionChangedEventArgs so handlers can still read the added and removed items.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RevitAccelerator.UI.ViewModels;

namespace RevitAccelerator.UI.Controls
{
    public partial class SideMenuControl
    {
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex",
                typeof(int), typeof(SideMenuControl));

        public SideMenuControl()
        {
            InitializeComponent();
            DataContext = new SideMenuViewModel();
        }

        public event EventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Forwards the event unchanged; when no handler is subscribed, the null-conditional call
        /// does nothing.
        /// </summary>
        private void SideMenuControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectionChanged?.Invoke(sender, e);
        }
    }
}
