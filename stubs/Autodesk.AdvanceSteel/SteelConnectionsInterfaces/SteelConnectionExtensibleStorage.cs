// Stand-in for the steel connections' storage in the host model: a connection's parameter sets (connection, code check, settings) kept on the connection element, one parameter per set whose lines read name=value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.Revit.DB;

namespace SteelConnectionsInterfaces
{
    public static class SteelConnectionExtensibleStorage
    {
        private const string VersionItem = "#version";

        /// <summary>The schema (parameter) name of each kind of set, which names the set's journal entries.</summary>
        public static readonly Dictionary<SteelConnectionParametersType, string> SchemaMap = Enum.GetValues(typeof(SteelConnectionParametersType)).Cast<SteelConnectionParametersType>().ToDictionary(t => t, ParameterName);

        /// <summary>The parameter set of that kind stored on the connection; none when the connection holds none.</summary>
        public static SteelConnectionParameters ReadParameters(Document document, Element connection, SteelConnectionParametersType type)
        {
            if (connection == null || !connection.ParameterStore.TryGetValue(ParameterName(type), out var stored) || !(stored is string text))
                return null;
            var filer = new Filer();
            foreach (var line in text.Split('\n').Select(l => l.Trim()).Where(l => l.Contains("=")))
            {
                string name = line.Substring(0, line.IndexOf('='));
                string value = line.Substring(line.IndexOf('=') + 1);
                if (name == VersionItem)
                    filer.WriteVersion(int.Parse(value, CultureInfo.InvariantCulture));
                else if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i))
                    filer.WriteItem(i, name);
                else if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
                    filer.WriteItem(d, name);
                else
                    filer.WriteItem(value, name);
            }
            return new SteelConnectionParameters { Type = type, HeaderName = SchemaMap[type], Filer = filer };
        }

        private static string ParameterName(SteelConnectionParametersType type) => "SteelConnectionParameters." + type;
    }
}
