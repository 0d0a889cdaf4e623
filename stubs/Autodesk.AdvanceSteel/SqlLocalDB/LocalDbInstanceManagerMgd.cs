// Stand-in for the local database server's manager: checks and repairs the server instance the steel engine's databases run in. No database server runs here: an instance is healthy once its folder exists, and repairing makes it.
using System;
using System.IO;

namespace Autodesk.AdvanceSteel.SqlLocalDB
{
    public class LocalDbInstanceManagerMgd
    {
        private readonly string m_folder;

        public LocalDbInstanceManagerMgd(string instanceName)
        {
            m_folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SteelConnections", "LocalDb", instanceName);
        }

        public bool verifyInstanceHealth() => Directory.Exists(m_folder);

        public bool repairInstance()
        {
            Directory.CreateDirectory(m_folder);
            return true;
        }
    }
}
