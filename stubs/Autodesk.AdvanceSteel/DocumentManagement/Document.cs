// Stand-in for the steel modelling library: a steel document, the databases it has open and the current one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AdvanceSteel.DocumentManagement
{
    public class Document : IDisposable
    {
        private readonly List<CADLink.Database.Database> m_databases = new List<CADLink.Database.Database>();
        private CADLink.Database.Database m_current;

        public CADLink.Database.Database CurrentCADDatabase
        {
            get => m_current;
            set
            {
                m_current = value;
                if (value != null && !m_databases.Contains(value))
                    m_databases.Add(value);
            }
        }

        public OpenDatabase CurrentDatabase
        {
            get => m_current?.OpenDatabase;
            set => CurrentCADDatabase = value?.CADDatabase;
        }

        public IEnumerable<OpenDatabase> Databases => m_databases.Select(db => db.OpenDatabase).ToList();

        internal bool Holds(AutoCAD.DatabaseServices.Database database) => m_databases.Contains(database);

        internal void Remove(AutoCAD.DatabaseServices.Database database)
        {
            m_databases.Remove(database as CADLink.Database.Database);
            if (m_current == database)
                m_current = m_databases.LastOrDefault();
        }

        /// <summary>Lets go of this reference to the document; the document stays open.</summary>
        public void Dispose() { }
    }
}
