// Stand-in for the maker's embedded web browser control: it renders no page; an element event sent to it comes back as the page's DOM event.
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    public class WebBrowserControl : Control
    {
        public static readonly RoutedEvent DomElementEventEvent = EventManager.RegisterRoutedEvent(
            "DomElementEvent", RoutingStrategy.Bubble, typeof(DomElementEventEventHandler), typeof(WebBrowserControl));

        public event DomElementEventEventHandler DomElementEvent
        {
            add => AddHandler(DomElementEventEvent, value);
            remove => RemoveHandler(DomElementEventEvent, value);
        }

        /// <summary>Dispatches a DOM event of the given type to the element at the XPath; the page reports it back.</summary>
        public void SendElementEvent(string type, string elementXPath, string data)
        {
            RaiseEvent(new DomElementEventEventArgs(DomElementEventEvent, this, type, elementXPath, data));
        }
    }
}
