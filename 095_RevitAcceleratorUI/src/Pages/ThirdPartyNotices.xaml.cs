/*
 * Code-behind for a page that loads an RTF notices file from a Contents folder beside the assembly
 * into a FlowDocument and shows it in a viewer. The document is built in the constructor. Setting
 * colours, attaching the document to the viewer and hooking hyperlinks wait for the Loaded event,
 * when the page's merged resource dictionary is read. A clicked hyperlink opens in the shell, and
 * the back button returns through the navigation journal.
 */
namespace RevitAccelerator.UI.Pages
{
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Navigation;

    public partial class ThirdPartyNotices : Page
    {
        private FlowDocument _document;

        public ThirdPartyNotices()
        {
            this.InitializeComponent();

            string path = Path.Combine(Path.GetDirectoryName(this.GetType().Assembly.Location), "Contents", "ThirdPartyNotices.rtf");
            _document = new FlowDocument();
            TextRange range = new TextRange(_document.ContentStart, _document.ContentEnd);

            // A missing file or any failed load leaves a short message in the document instead of
            // throwing, so the page always has something to show.
            if (File.Exists(path))
            {
                try
                {
                    using (FileStream fs = File.OpenRead(path))
                    {
                        range.Load(fs, DataFormats.Rtf);
                    }
                }
                catch
                {
                    range.Text = "Error loading third party notice";
                }
            }
            else
            {
                range.Text = "No Notice Available";
            }

            this.Loaded += this.ThirdPartyNotices_Loaded;
        }

        private void ThirdPartyNotices_Loaded(object sender, RoutedEventArgs e)
        {
            // With no merged dictionary, both brushes are null, so the document background and the
            // link colours are set to null.
            var tertiaryBackgroundColor = this.Resources.MergedDictionaries.SingleOrDefault()?["TertiaryBackgroundColor"] as Brush;
            var contentTextColor = this.Resources.MergedDictionaries.SingleOrDefault()?["TextColor"] as Brush;

            _document.Background = tertiaryBackgroundColor;
            this.flowDocumentViewer.Document = _document;
            _document.AddHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(Hyperlink_RequestNavigate));

            // Only hyperlinks placed directly inside top-level paragraphs are recoloured; links
            // nested in lists, tables or spans keep their RTF colour.
            foreach (var item in _document.Blocks.OfType<Paragraph>().ToList().SelectMany(x => x.Inlines).OfType<Hyperlink>().ToList())
            {
                item.Foreground = contentTextColor;
            }
        }

        private static void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled stops the viewer from also trying to navigate to the link
            // itself.
            e.Handled = true;
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.GoBack();
        }
    }
}
