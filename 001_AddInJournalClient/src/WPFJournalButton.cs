/*
 * Records a WPF Button's clicks as Click journal entries and replays them by driving the button's
 * own click logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using AddInJournalEngine;

namespace AddInJournalClient
{  
    /// <summary>
    /// WPFJournalButton provides event handling for Button
    /// </summary>
    [JournalControl(typeof(Button))]
	public class WPFJournalButton : WPFJournalControl
	{
        public override void AddEventHandlers()
        {
            AddEventHandler(ButtonBase.ClickEvent, "OnClick");
        }

        public void OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Record("Click");
            }
            catch (System.Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        /// <summary>
        /// Replays a recorded Click by calling the button's non-public AutomationButtonBaseClick
        /// through ReflectionUtil instead of raising the routed event itself.
        /// </summary>
        public void Click()
        {
            Button _button = Get<Button>();
            ReflectionUtil.Invoke(_button, "AutomationButtonBaseClick");
        }        
    }
}
