/*
 * Code-behind for a progress bar control that adds one bindable dependency property, the font
 * weight for its total-storage label, stored through the WPF property system so XAML can set or
 * bind it.
 */
using System.Windows;
using System.Windows.Controls;

namespace RevitAccelerator.UI.Controls
{
    public partial class ProgressBar
    {
        public static readonly DependencyProperty TotalStorageLabelFontWeightProperty =
            DependencyProperty.Register("TotalStorageLabelFontWeight",
                typeof(FontWeight), typeof(UserControl));

        public ProgressBar()
        {
            InitializeComponent();
        }

        public FontWeight TotalStorageLabelFontWeight
        {
            get { return (FontWeight)GetValue(TotalStorageLabelFontWeightProperty); }
            set { SetValue(TotalStorageLabelFontWeightProperty, value); }
        }
    }
}
