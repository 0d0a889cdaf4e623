// Stand-in for the maker's embedded web browser control: a DOM event that the page reports.
using System.Windows;

namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    public delegate void DomElementEventEventHandler(object sender, DomElementEventEventArgs e);

    public class DomElementEventEventArgs : RoutedEventArgs
    {
        public DomElementEventEventArgs(RoutedEvent routedEvent, object source, string type, string elementXPath, string data)
            : base(routedEvent, source)
        {
            Type = type;
            ElementXPath = elementXPath;
            Data = data;
        }

        public string Type { get; }
        public string ElementXPath { get; }
        public string Data { get; }
    }
}
