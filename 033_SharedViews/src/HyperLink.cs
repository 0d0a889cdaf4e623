/*
 * Pairs a label with a parameterless click callback, and a user control that shows that label and
 * runs the callback passed to its constructor when its hyperlink click handler fires.
 */
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using System.Windows;
using System.Windows.Controls;

namespace SharedViews
{
    public class HyperLinkData
    {
        public HyperLinkData(string displayText,ClickEvent e)
        {
            DisplayText = displayText;
            OnClick = e;
        }

        public delegate void ClickEvent();
        public ClickEvent OnClick { get; set; }

        string displayText = "";
        public string DisplayText { get => displayText; set => displayText = value; }
    }

    public partial class SharedViewHyperlink : UserControl
    {
        public string DisplayText { get; set; }

        event HyperLinkData.ClickEvent onClick;
        public SharedViewHyperlink(string displayText, HyperLinkData.ClickEvent e)
        {
            this.InitializeComponent();
            DisplayText = displayText;
            // Pointing DataContext at the control itself lets bindings read DisplayText from this
            // instance.
            DataContext = this;
            onClick += e;
        }
        private void OnHyperlinkClick(object sender, RoutedEventArgs e)
        {
            // Runs the callback subscribed in the constructor.
            onClick.Invoke();
        }
    }
}
