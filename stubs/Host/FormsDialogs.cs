// Stand-in for the host CAD program's user: answers the add-ins' modal Windows Forms dialogs as someone who takes the defaults would
// (the accept button, or the cancel button when the same dialog comes back; a dialog of another thread, such as a progress form, is
// left to its add-in), and prints what each showed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Host
{
    public static class FormsDialogs
    {
        private static TextWriter s_output;
        private static readonly HashSet<Form> s_answered = new HashSet<Form>();
        private static readonly Dictionary<string, int> s_shown = new Dictionary<string, int>();

        private static int s_hostThread;

        /// <summary>The add-in journaling client's recording of a window by its handle, once the host journals add-ins: each dialog shown is handed to it.</summary>
        public static Action<string> Recorder { get; set; }

        public static void Install(TextWriter output)
        {
            s_hostThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
            if (s_output == null)
            {
                Application.Idle += Answer;
            }
            s_output = output;
            s_shown.Clear();
            Recorder = null;
        }

        private static IEnumerable<Control> All(Control control) => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        private static void Answer(object sender, EventArgs e)
        {
            if (System.Threading.Thread.CurrentThread.ManagedThreadId != s_hostThread)
            {
                return;
            }
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !s_answered.Contains(f)).ToList())
            {
                s_answered.Add(form);
                EventHandler hidden = null;
                hidden = (o, a) =>
                {
                    form.VisibleChanged -= hidden;
                    s_answered.Remove(form);
                };
                form.VisibleChanged += hidden;
                Recorder?.Invoke(form.Handle.ToString());
                var key = form.GetType().FullName + ":" + form.Text;
                s_shown[key] = s_shown.TryGetValue(key, out var count) ? count + 1 : 1;
                var button = s_shown[key] > 1 ? form.CancelButton ?? form.AcceptButton : form.AcceptButton;
                var texts = All(form).Where(c => !(c is IButtonControl) && !string.IsNullOrEmpty(c.Text)).Select(c => c.Text);
                s_output.WriteLine($"dialog {form.Text}: {string.Join(" | ", texts)} -> {(button as Control)?.Text ?? "close"}");
                form.BeginInvoke(new Action(() =>
                {
                    if (button != null) button.PerformClick(); else form.Close();
                }));
            }
        }
    }
}
