using Autodesk.Revit.Addin.ViewSheetSetUI.Properties;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Revit.Addin.ViewSheetSetUI.Controller
{
    /// <summary>
    /// Custom user control derives from <see cref="System.Windows.Controls.RadioButton"/>.
    /// The only difference from the aforementioned base class is that it supports extra logic in checking events.
    /// </summary>
    public class RadioButtonWithCancel : System.Windows.Controls.RadioButton
    {
        /// <summary>
        /// Dependency property of <see cref="IsCancelTrigger"/>.
        /// </summary>
        public static readonly DependencyProperty IsCancelTriggerProperty = DependencyProperty.Register(
            "IsCancelTrigger",
            typeof(bool),
            typeof(RadioButtonWithCancel),
            new UIPropertyMetadata(false)
            );

        /// <summary>
        /// Property represents whether this instance is a Cancel signal.
        /// </summary>
        public bool IsCancelTrigger
        {
            get { return (bool)GetValue(IsCancelTriggerProperty); }
            set { SetValue(IsCancelTriggerProperty, value); }
        }

        /// <summary>
        /// Override OnChecked method to handle the Cancel event.
        /// </summary>
        /// <param name="e">Event argument passed by checked event.</param>
        /// <seealso cref="IsCancelTrigger"/>
        protected override void OnChecked(RoutedEventArgs e)
        {
            // At the moment when current button gets checked,
            // If cancel event is being triggered,
            // Pop up a message box to confirm the choice
            if (IsCancelTriggerOn())
            {
                // If the confirmation is positive, then allow default logic to execute
                TaskDialog dialog = new TaskDialog(Properties.Resources.STR_Warning_Manual_Title)
                {
                    TitleAutoPrefix = false,
                    MainInstruction = Properties.Resources.STR_Warning_Manual_Instruction,
                    MainContent = Properties.Resources.STR_Warning_Manual_Content,
                    CommonButtons = TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.Cancel,
                    MainIcon = TaskDialogIcon.TaskDialogIconWarning
                };

                // Show() blocks until the user answers, and any result other than Ok, including
                // closing the dialog, counts as a refusal.
                if (dialog.Show() == TaskDialogResult.Ok)
                {
                    // Only a confirmed switch reaches the base handler, so the Checked event is
                    // raised and the group's other buttons get unchecked.
                    base.OnChecked(e);
                }
                else
                {
                    // If the confirmation is denied,
                    // Undo the effect
                    // And cancel default event execution path
                    IsChecked = false;
                    // Marking the event handled stops Checked handlers from reacting to a switch
                    // the user refused.
                    e.Handled = true;
                }
            }
            // Otherwise, invoke defualt behavior
            else
            {
                base.OnChecked(e);
            }
        }

        /// <summary>
        /// Check whether there is a toggle towards cancel event.
        /// </summary>
        /// <returns></returns>
        private bool IsCancelTriggerOn()
        {
            // The group is found among the direct logical children of the same parent, so buttons
            // in other containers are never checked here.
            IEnumerable radioButtons = GetRadioButtonsUnderSameGroup();

            // If cancel trigger is on, then
            // One of the radio buttons' cancel trigger should be active
            // And there shouldn't be any cancel trigger other than this current instance button
            foreach (RadioButtonWithCancel cancelTrigger in radioButtons)
            {
                // Only buttons flagged as cancel triggers matter, and leaving one of them is what
                // needs confirmation.
                if (cancelTrigger.IsCancelTrigger)
                {
                    // The current button is excluded, so checking a trigger button itself never
                    // shows the dialog.
                    if (cancelTrigger.IsChecked == true && cancelTrigger != this)
                    {
                        return true;
                    }
                    // For the current button being checked, which is cancel trigger, we won't open the pop-up window
                    // WPF will help with modifying the rest of UIs accordingly
                }
            }
            // With no other trigger checked, or an empty group, the switch goes ahead without
            // asking.
            return false;
        }

        /// <summary>
        /// Get all the radio buttons under same group.
        /// </summary>
        /// <returns></returns>
        private IEnumerable GetRadioButtonsUnderSameGroup()
        {
            // OfType skips plain RadioButtons that share the group name, so their state never
            // causes the prompt.
            var children = LogicalTreeHelper.GetChildren(Parent).OfType<RadioButtonWithCancel>();
            return children.Where(rb => rb.GroupName == GroupName);
        }
    }
}
