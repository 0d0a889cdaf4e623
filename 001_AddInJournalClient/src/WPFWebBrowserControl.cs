/*
 * Records DOM element events reported by a WebBrowserControl and reapplies them. OnDomElementEvent
 * maps each supported DOM event type to an action name and records it with the element's XPath and
 * event data. Each public Element method maps its action name back to the DOM type and passes it
 * through PlayElemenEvent to SendElementEvent. Each of the eleven types in the switch has a method
 * of the matching action name below.
 */
using System;
using Autodesk.UI.Windows.WebOnDesktop.Controls;

namespace AddInJournalClient
{
    [JournalControlAttribute(typeof(WebBrowserControl))]
    class WPFWebBrowserControl: WPFJournalControl
    {
        /***********************************************************************************************************/

        public override void AddEventHandlers()
        {
            // DomElementEventEvent is the control's routed event for element events. The string
            // names the handler below.
            AddEventHandler(WebBrowserControl.DomElementEventEvent, "OnDomElementEvent");
        }

        public void OnDomElementEvent(object sender, Autodesk.UI.Windows.WebOnDesktop.Controls.DomElementEventEventArgs e)
        {
            string eventTaype = null;
            // The match is case-sensitive. Any type not listed leaves eventTaype null, and that
            // event is not recorded.
            switch (e.Type)
            {
                case "mousedown":
                    eventTaype = "ElementMouseDown";
                    break;
                case "mouseup":
                    eventTaype = "ElementMouseUp";
                    break;
                case "mouseover":
                    eventTaype = "ElementMouseOver";
                    break;
                case "mouseout":
                    eventTaype = "ElementMouseOut";
                    break;
                case "click":
                    eventTaype = "ElementClick";
                    break;
                case "contextmenu":
                    eventTaype = "ElementContextMenu";
                    break;
                case "keydown":
                    eventTaype = "ElementKeyDown";
                    break;
                case "keyup":
                    eventTaype = "ElementKeyUp";
                    break;
                case "keypress":
                    eventTaype = "ElementKeyPress";
                    break;
                case "input":
                    eventTaype = "ElementInput";
                    break;
                case "change":
                    eventTaype = "ElementChange";
                    break;
            }

            // Record is reached only for a recognised type, and its failures are written as
            // comments rather than thrown back into the control.
            if (string.IsNullOrEmpty(eventTaype) == false)
            {
                try
                {
                    // The argument order, XPath then data, matches the (elementId, eventData)
                    // parameters of the Element methods below.
                    Record(eventTaype, e.ElementXPath, e.Data);
                }
                catch (Exception e1)
                {
                    JournalWriter.WriteComment(e1.ToString());
                }
            }
        }


        /// <summary>
        /// Failures here go to the journal as errors, not as comments like the recording side. The
        /// exception does not reach the caller.
        /// </summary>
        void PlayElemenEvent(string type, string elementId, string eventData)
        {
            try
            {
                WebBrowserControl wbc = Get<WebBrowserControl>();
                // elementId is whatever was recorded as ElementXPath. It is passed on without
                // being checked.
                wbc.SendElementEvent(type, elementId, eventData);
            }
            catch(Exception e1)
            {
                JournalWriter.WriteError(e1.ToString());
            }

        }

        /// <summary>
        /// Each method below passes the DOM type that OnDomElementEvent mapped to this method's
        /// name, so "mousedown" goes to ElementMouseDown and back again.
        /// </summary>
        public void ElementMouseDown(string elementId, string eventData)
        {
            PlayElemenEvent("mousedown", elementId, eventData);
        }
        public void ElementClick(string elementId, string eventData)
        {
            PlayElemenEvent("click", elementId, eventData);
        }

        public void ElementMouseUp(string elementId, string eventData)
        {
            PlayElemenEvent("mouseup", elementId, eventData);
        }

        public void ElementContextMenu(string elementId, string eventData)
        {
            PlayElemenEvent("contextmenu", elementId, eventData);
        }

        public void ElementMouseOver(string elementId, string eventData)
        {
            PlayElemenEvent("mouseover", elementId, eventData);
        }
        
        public void ElementMouseOut(string elementId, string eventData)
        {
            PlayElemenEvent("mouseout", elementId, eventData);
        }

        public void ElementKeyDown(string elementId, string eventData)
        {
            PlayElemenEvent("keydown", elementId, eventData);
        }

        public void ElementKeyUp(string elementId, string eventData)
        {
            PlayElemenEvent("keyup", elementId, eventData);
        }
        public void ElementKeyPress(string elementId, string eventData)
        {
            PlayElemenEvent("keypress", elementId, eventData);
        }

        /// <summary>
        /// "input" and "change" are sent separately, matching the two separate cases in the switch.
        /// </summary>
        public void ElementInput(string elementId, string eventData)
        {
            PlayElemenEvent("input", elementId, eventData);
        }
        
        public void ElementChange(string elementId, string eventData)
        {
            PlayElemenEvent("change", elementId, eventData);
        }
    }
}
