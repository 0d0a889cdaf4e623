using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Autodesk.RevitExtractor
{
    /// <summary>
    /// The group of client processes of a run: those still running when the group is closed are ended with it.
    /// </summary>
    internal class WindowsJob : IDisposable
    {
        private readonly List<Process> m_processes = new List<Process>();

        public void AddProcess(Process process)
        {
            lock (m_processes)
            {
                m_processes.Add(process);
            }
        }

        public void Dispose()
        {
            lock (m_processes)
            {
                foreach (var process in m_processes)
                {
                    try
                    {
                        if (!process.HasExited)
                        {
                            process.Kill();
                        }
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
                m_processes.Clear();
            }
        }
    }
}
