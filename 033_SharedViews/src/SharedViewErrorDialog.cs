/*
 * Builds, in code, a fixed-width child window of the host with an icon on the left and, on the
 * right, a bold header, a wrapped description and a Close button. The three public properties
 * write straight into those controls, and the icon is loaded from a path resolved against the
 * assembly's folder.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;

namespace SharedViews
{
    /// <summary>
    /// Tells why a shared view can't be made: an icon (a path relative to the assembly's folder), a header and a description,
    /// with a Close button.
    /// </summary>
    public class SharedViewErrorDialog : ChildWindow
    {
        /// <summary>
        /// Fixed 48 by 48 and top-aligned, so long text grows downward beside it.
        /// </summary>
        private readonly Image m_icon = new Image { Width = 48, Height = 48, Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Top };
        private readonly TextBlock m_header = new TextBlock { FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap };
        private readonly TextBlock m_description = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) };
        private string m_iconPath;

        public SharedViewErrorDialog(UIApplication app, string title)
        {
            // This makes the host's main window the owner of the dialog.
            SetParent(app.MainWindowHandle);
            Title = title;
            Width = 420;
            // The width stays at 420 and the height follows the wrapped text.
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            var close = new Button { Content = "Close", MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
            close.Click += (s, e) => Close();
            var text = new StackPanel();
            text.Children.Add(m_header);
            text.Children.Add(m_description);
            text.Children.Add(close);
            var content = new DockPanel { Margin = new Thickness(16) };
            // This is added first, so it docks left under the panel's default dock. The text
            // panel, as the last child, fills the rest.
            content.Children.Add(m_icon);
            content.Children.Add(text);
            Content = content;
        }

        public string IconPath
        {
            get => m_iconPath;
            set
            {
                m_iconPath = value;
                string folder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                // Example: "Resources\err.png" becomes the assembly folder plus that path.
                // GetFullPath folds any "..", and an absolute value replaces the folder.
                string file = System.IO.Path.GetFullPath(System.IO.Path.Combine(folder, value));
                // A missing file clears the image instead of throwing. The path itself is still
                // stored.
                m_icon.Source = System.IO.File.Exists(file) ? new BitmapImage(new Uri(file)) : null;
            }
        }

        public string Header
        {
            get => m_header.Text;
            set => m_header.Text = value;
        }

        public string Description
        {
            get => m_description.Text;
            set => m_description.Text = value;
        }
    }
}
