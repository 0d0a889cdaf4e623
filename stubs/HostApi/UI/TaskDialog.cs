// Stand-in for the host's API: the host's message dialog. Nobody is there to click: it prints what it shows
// and answers with its default button (else its first command link, else its first common button).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// Show answers without a user, choosing the set default button first, else the command link
    /// with the lowest id (the links are sorted by id), else the first common button in a fixed
    /// order.
    /// </summary>
    public class TaskDialog : IDisposable
    {
        private readonly SortedDictionary<TaskDialogCommandLinkId, string> m_commandLinks = new SortedDictionary<TaskDialogCommandLinkId, string>();

        public TaskDialog(string title)
        {
            Title = title;
        }

        public string Title { get; set; }
        public string Id { get; set; }
        public bool TitleAutoPrefix { get; set; } = true;
        public string MainInstruction { get; set; }
        public string MainContent { get; set; }
        public string ExpandedContent { get; set; }
        public string FooterText { get; set; }
        public string VerificationText { get; set; }
        public bool AllowCancellation { get; set; } = true;
        public bool EnableMarqueeProgressBar { get; set; }
        public TaskDialogIcon MainIcon { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; } = TaskDialogCommonButtons.None;
        public TaskDialogResult DefaultButton { get; set; } = TaskDialogResult.None;
        public bool WasVerificationChecked() => false;

        /// <summary>Offers the user not to see the dialog again; nobody is there to tick it, so the dialog shows each time.</summary>
        public void EnableDoNotShowAgain(string id, bool enable, string text) => VerificationText = enable ? text : null;

        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent) => m_commandLinks[id] = mainContent;

        /// <summary>
        /// The supporting content is dropped in this stub, unlike the host, which shows it under
        /// the link's main content.
        /// </summary>
        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent, string supportingContent) => m_commandLinks[id] = mainContent;

        public TaskDialogResult Show()
        {
            var answer = DefaultButton != TaskDialogResult.None ? DefaultButton
                : m_commandLinks.Count > 0 ? (TaskDialogResult)m_commandLinks.Keys.First()
                : FirstButton(CommonButtons);
            var parts = new List<string> { MainInstruction, MainContent }.Concat(m_commandLinks.Values).Where(text => !string.IsNullOrEmpty(text));
            Console.WriteLine($"[TaskDialog] {Title}: {string.Join(" | ", parts)} -> {answer}");
            return answer;
        }

        public static TaskDialogResult Show(string title, string mainInstruction) =>
            Show(title, mainInstruction, TaskDialogCommonButtons.Close);

        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons) =>
            new TaskDialog(title) { MainInstruction = mainInstruction, CommonButtons = buttons }.Show();

        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons, TaskDialogResult defaultButton) =>
            new TaskDialog(title) { MainInstruction = mainInstruction, CommonButtons = buttons, DefaultButton = defaultButton }.Show();

        private static TaskDialogResult FirstButton(TaskDialogCommonButtons buttons)
        {
            foreach (var pair in new[]
            {
                (TaskDialogCommonButtons.Ok, TaskDialogResult.Ok), (TaskDialogCommonButtons.Yes, TaskDialogResult.Yes),
                (TaskDialogCommonButtons.No, TaskDialogResult.No), (TaskDialogCommonButtons.Cancel, TaskDialogResult.Cancel),
                (TaskDialogCommonButtons.Retry, TaskDialogResult.Retry), (TaskDialogCommonButtons.Close, TaskDialogResult.Close),
            })
            {
                if (buttons.HasFlag(pair.Item1))
                {
                    return pair.Item2;
                }
            }
            return TaskDialogResult.Close;
        }

        public void Dispose() { }
    }
}
