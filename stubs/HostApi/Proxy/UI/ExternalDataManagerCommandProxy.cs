// Stand-in for the host's API: the host-side command of the outside data manager window (id, name, whether it runs
// and whether it takes several items). The host keeps every registered command.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Proxy.DB;

namespace Autodesk.Revit.Proxy.UI
{
    public class ExternalDataManagerCommandProxy : IDisposable
    {
        private static readonly List<ExternalDataManagerCommandProxy> s_registered = new List<ExternalDataManagerCommandProxy>();
        private bool m_disposed;

        public ExternalDataManagerCommandProxy(GuidEnumProxy id)
        {
            Id = id;
        }

        public ExternalDataManagerCommandProxy(ExternalDataManagerCommandProxy other)
        {
            Id = other.Id;
            Name = other.Name;
            Executable = other.Executable;
            SupportMultiItems = other.SupportMultiItems;
        }

        public GuidEnumProxy Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public bool Executable { get; set; } = true;
        public bool SupportMultiItems { get; set; } = true;
        public bool IsValidObject => !m_disposed;

        public void Dispose() => m_disposed = true;

        /// <summary>Keeps a copy of the command, in place of one registered under the same id.</summary>
        public static void RegisterCommand(ExternalDataManagerCommandProxy command)
        {
            s_registered.RemoveAll(registered => registered.Id.Guid == command.Id.Guid);
            s_registered.Add(new ExternalDataManagerCommandProxy(command));
        }

        public static IList<ExternalDataManagerCommandProxy> GetAllCommands() =>
            s_registered.Select(command => new ExternalDataManagerCommandProxy(command)).ToList();
    }
}
