// Stand-in for the host's API: the host-side object behind outside data (its id, its server's id, its properties
// and where it is placed). A link type of the document keeps these in its parameters, so the model round-trips.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Proxy.DB
{
    public class ExternalDataTypeProxy : IDisposable
    {
        internal const string IdParameter = "ExternalDataId";
        internal const string ServerIdParameter = "ExternalDataServerId";
        internal const string PropertyPrefix = "ExternalDataProperty:";
        internal const string TransformParameter = "ExternalDataInitialTransform";
        private bool m_disposed;

        public ExternalDataTypeProxy(Guid id, Guid serverId, IDictionary<string, string> propertiesInfo)
        {
            Id = id;
            ServerId = serverId;
            Properties = new Dictionary<string, string>(propertiesInfo ?? new Dictionary<string, string>());
        }

        public Guid Id { get; }
        public Guid ServerId { get; }
        public IDictionary<string, string> Properties { get; }
        public Transform InitialTransform { get; set; } = Transform.Identity;
        public bool IsValidObject => !m_disposed;

        public string GetProperty(string name) => Properties.TryGetValue(name, out var value) ? value : string.Empty;

        public void Dispose() => m_disposed = true;

        /// <summary>Reads the data a link type element keeps; null when the element is no link type.</summary>
        internal static ExternalDataTypeProxy Read(Element element)
        {
            var store = element?.ParameterStore;
            if (store == null || !store.TryGetValue(IdParameter, out var id) || !store.TryGetValue(ServerIdParameter, out var serverId))
            {
                return null;
            }
            var properties = store.Where(pair => pair.Key.StartsWith(PropertyPrefix))
                .ToDictionary(pair => pair.Key.Substring(PropertyPrefix.Length), pair => (string)pair.Value);
            var data = new ExternalDataTypeProxy(Guid.Parse((string)id), Guid.Parse((string)serverId), properties);
            if (store.TryGetValue(TransformParameter, out var transform))
            {
                var values = ((string)transform).Split(' ').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                XYZ At(int i) => new XYZ(values[i], values[i + 1], values[i + 2]);
                data.InitialTransform = new Transform(Transform.Identity) { Origin = At(0), BasisX = At(3), BasisY = At(6), BasisZ = At(9) };
            }
            return data;
        }

        /// <summary>Writes this data into a link type element, in place of what it kept.</summary>
        internal void Write(Element element)
        {
            var store = element.ParameterStore;
            foreach (var key in store.Keys.Where(key => key.StartsWith(PropertyPrefix)).ToList())
            {
                store.Remove(key);
            }
            store[IdParameter] = Id.ToString();
            store[ServerIdParameter] = ServerId.ToString();
            foreach (var pair in Properties)
            {
                store[PropertyPrefix + pair.Key] = pair.Value;
            }
            var t = InitialTransform;
            store[TransformParameter] = string.Join(" ", new[] { t.Origin, t.BasisX, t.BasisY, t.BasisZ }
                .SelectMany(p => new[] { p.X, p.Y, p.Z }).Select(v => v.ToString("R", System.Globalization.CultureInfo.InvariantCulture)));
        }
    }
}
