// Stand-in for the script player's library: the player program's process, which the host's add-in starts and watches.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DynamoPlayer
{
    public class PlayerAppProcess
    {
        public enum AppState { Terminated, Running }

        private static readonly List<Process> s_started = new List<Process>();
        private static PlayerAppProcess s_starting;
        private Process m_process;

        /// <summary>The port of the player's server, which the program is told to call.</summary>
        public int Port { get; set; }

        public AppState State => m_process != null && !m_process.HasExited ? AppState.Running : AppState.Terminated;

        protected virtual string AppProcessName() => "DynamoPlayer";

        protected virtual bool MultipleInstancesAllowed() => true;

        /// <summary>This process object takes the program that is started next.</summary>
        public void StartApp() => s_starting = this;

        /// <summary>Starts the program (under Mono a .NET program runs through mono), for the process object that called StartApp.</summary>
        public static void StartNewProcess(string path, string arguments)
        {
            var mono = Type.GetType("Mono.Runtime") != null && path.EndsWith(".exe", StringComparison.OrdinalIgnoreCase);
            var start = new ProcessStartInfo(mono ? "mono" : path, mono ? $"\"{path}\" {arguments}" : arguments) { UseShellExecute = false };
            var process = Process.Start(start);
            lock (s_started) s_started.Add(process);
            if (s_starting != null)
            {
                s_starting.m_process = process;
                s_starting = null;
            }
        }

        /// <summary>Whether the program may start: true if several may run, else if none started with this mark in its command line still runs.</summary>
        protected bool TestForMultipleInstancesRestriction(string commandLineMark)
        {
            if (MultipleInstancesAllowed())
            {
                return true;
            }
            lock (s_started)
            {
                return !s_started.Any(p => !p.HasExited && p.StartInfo.Arguments.Contains(commandLineMark));
            }
        }

        public void Terminate()
        {
            if (State == AppState.Running)
            {
                m_process.Kill();
                m_process.WaitForExit();
            }
        }

        /// <summary>Wakes the host application to run the player's waiting runs: the host stand-in raises Idling on its own.</summary>
        public static void WakeUpHost()
        {
        }
    }
}
