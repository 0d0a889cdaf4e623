/*
 * Warning banner control whose title, icon and background brush are dependency properties, so its
 * XAML can bind to them and callers can set or bind them from outside. Each CLR property is only a
 * typed wrapper over GetValue and SetValue. The casts in the getters rely on the property system
 * accepting only values of the registered types.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RevitAccelerator.UI.Controls
{
    public partial class WarningMessage : UserControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(WarningMessage));

        /// <summary>
        /// Typed as BitmapImage rather than ImageSource, so other image sources can't be assigned.
        /// </summary>
        public static readonly DependencyProperty WarningIconProperty =
            DependencyProperty.Register("WarningIcon", typeof(BitmapImage), typeof(WarningMessage));

        /// <summary>
        /// Typed as SolidColorBrush, so the property system rejects gradient or image brushes.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorBrushProperty =
            DependencyProperty.Register("BackgroundColorBrush", typeof(SolidColorBrush), typeof(WarningMessage));

        public WarningMessage()
        {
            InitializeComponent();
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public BitmapImage WarningIcon
        {
            get { return (BitmapImage)GetValue(WarningIconProperty); }
            set { SetValue(WarningIconProperty, value); }
        }

        public SolidColorBrush BackgroundColorBrush
        {
            get { return (SolidColorBrush)GetValue(BackgroundColorBrushProperty); }
            set { SetValue(BackgroundColorBrushProperty, value); }
        }
    }
}
