// Stand-in for the host CAD program: its energy-analysis results dashboard (part 048's window), which the host shows from its own
// command ("RESULTS_DASHBOARD", or "RESULTS_DASHBOARD:300,200" where the user drags it to 300,200 before closing it). The window
// lives on a thread of its own with its message loop; the host calls its members from its own thread.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Host
{
    internal static class ResultsDashboardJob
    {
        /// <summary>
        /// Shows the dashboard (the run's first command gets the one dashboard and starts its thread; a later one shows it again where it
        /// was left), closes it as the user does with its close box, shows it again; prints each state. The host cleans it up at its shutdown.
        /// </summary>
        public static string Show(HostSession session)
        {
            var dashboard = session.ResultsDashboard;
            if (dashboard != null)
            {
                Call(dashboard, "DisplayDialog");
            }
            else
            {
                var type = Assembly.LoadFrom(Path.Combine(HostSession.AddInsFolder, "UIFrameworkInterop.dll")).GetType("UIFrameworkInterop.CEADashboardForm", true);
                var created = new ManualResetEventSlim();
                var thread = new Thread(() =>
                {
                    dashboard = (Form)type.GetMethod("GetInstance", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
                    Call(dashboard, "DisplayDialog");
                    created.Set();
                    // The loop's context names the dashboard: under Mono, the end that Cleanup asks for (Application.ExitThread) reaches
                    // only such a loop, and would otherwise end the next modal dialog of the process's first window thread.
                    Application.Run(new ApplicationContext(dashboard));
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                created.Wait();
                session.ResultsDashboard = dashboard;
            }

            var states = new List<string> { State(dashboard) };
            Activation(dashboard, true);
            if (session.JobArguments != null)
            {
                var place = session.JobArguments.Split(',').Select(int.Parse).ToArray();
                dashboard.Invoke(new Action(() => dashboard.Location = new Point(place[0], place[1])));
            }
            dashboard.Invoke(new Action(dashboard.Close));
            Activation(dashboard, false);
            states.Add(State(dashboard));
            Call(dashboard, "DisplayDialog");
            states.Add(State(dashboard));
            return string.Join("; ", states);
        }

        /// <summary>The host's shutdown: the dashboard, if a command showed it, is cleaned up once (its thread ends).</summary>
        public static void Cleanup(HostSession session)
        {
            if (session.ResultsDashboard != null)
            {
                Call(session.ResultsDashboard, "Cleanup");
                session.ResultsDashboard = null;
            }
        }

        private static void Call(Form dashboard, string member) => dashboard.GetType().GetMethod(member).Invoke(dashboard, null);

        /// <summary>
        /// What the window system tells the window as it is activated when shown and loses activation when hidden (WM_ACTIVATE):
        /// Xvfb runs no window manager, which would.
        /// </summary>
        private static void Activation(Form dashboard, bool active) => dashboard.Invoke(new Action(() =>
            typeof(Form).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(dashboard, new object[] { Message.Create(dashboard.Handle, 0x0006, (IntPtr)(active ? 1 : 0), IntPtr.Zero) })));

        /// <summary>Read on the window's thread, after what was posted to it before.</summary>
        private static string State(Form dashboard) =>
            (string)dashboard.Invoke(new Func<string>(() => $"{(dashboard.Visible ? "shown" : "hidden")} at {dashboard.Location.X},{dashboard.Location.Y}"));
    }
}
