// Stand-in for the steel modelling library: the steel engine's default values by table and name; the engine's tables are not rebuilt, so a default not set reads 0.
using System.Collections.Generic;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public class AstorSettings
    {
        private readonly Dictionary<string, double> m_defaults = new Dictionary<string, double>();

        public static AstorSettings Instance { get; } = new AstorSettings();

        public int GetDefaultInt(int table, string name) => (int)GetDefaultDouble(table, name);

        public double GetDefaultDouble(int table, string name) => m_defaults.TryGetValue(table + "/" + name, out var value) ? value : 0.0;

        /// <summary>Stand-in plumbing: sets a default value.</summary>
        public void SetDefault(int table, string name, double value) => m_defaults[table + "/" + name] = value;
    }
}
