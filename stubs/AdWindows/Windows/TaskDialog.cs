// Stand-in for the maker's ribbon library: its task dialog. Nobody is there to click: it prints what it shows, tells its
// callback it was created and which button closed it, and answers with its default button.
using System;
using System.Linq;

namespace Autodesk.Windows
{
    public delegate bool TaskDialogCallback(ActiveTaskDialog taskDialog, TaskDialogCallbackArgs args, object callbackData);

    public class TaskDialog
    {
        public string WindowTitle { get; set; }
        public string MainInstruction { get; set; }
        public string ContentText { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; }
        public int DefaultButton { get; set; }
        public bool EnableHyperlinks { get; set; }
        public bool AllowDialogCancellation { get; set; }
        public TaskDialogCallback Callback { get; set; }
        public object CallbackData { get; set; }

        /// <summary>The id of the button that closed it: the default one.</summary>
        public int Show()
        {
            var parts = new[] { MainInstruction, ContentText }.Where(text => !string.IsNullOrEmpty(text));
            Console.WriteLine($"[TaskDialog] {WindowTitle}: {string.Join(" | ", parts)} -> {DefaultButton}");
            var active = new ActiveTaskDialog(this);
            Callback?.Invoke(active, new TaskDialogCallbackArgs { Notification = TaskDialogNotification.Created }, CallbackData);
            Callback?.Invoke(active, new TaskDialogCallbackArgs { Notification = TaskDialogNotification.ButtonClicked, ButtonId = DefaultButton }, CallbackData);
            return DefaultButton;
        }
    }
}
