using System.Windows.Input;
using MemberForcesUI.Properties;

namespace MemberForcesUI
{

    /// <summary>
    /// The class contains commands
    /// </summary>
    public static class CustomCommands
    {

        /// <summary> The paste command </summary>
        public static readonly RoutedUICommand Paste = new RoutedUICommand(Resources.StringPaste, Resources.StringPaste, typeof(CustomCommands), new InputGestureCollection
        {
            new KeyGesture(Key.V, ModifierKeys.Control)
        });
    }
}
