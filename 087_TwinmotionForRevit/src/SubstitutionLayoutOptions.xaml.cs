/*
 * A user control that exposes one bindable boolean, UseListLayout, which defaults to false; the
 * constructor loads the control's markup.
 */
namespace TwinmotionForRevit
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SubstitutionLayoutOptions.xaml
    /// </summary>
    public partial class SubstitutionLayoutOptions : UserControl
    {
        public SubstitutionLayoutOptions()
        {
            this.InitializeComponent();
        }

        public bool UseListLayout
        {
            get => (bool)this.GetValue(UseListLayoutProperty);
            set => this.SetValue(UseListLayoutProperty, value);
        }

        /// <summary>
        /// UseListLayout is registered as a dependency property so XAML can bind or style it.
        /// Bindings read and write the registered property directly, so code added to the CLR
        /// wrapper above would be skipped.
        /// </summary>
        public static readonly DependencyProperty UseListLayoutProperty =
            DependencyProperty.Register(nameof(UseListLayout), typeof(bool), typeof(SubstitutionLayoutOptions), new PropertyMetadata(false));
    }
}
