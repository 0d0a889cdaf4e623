// Stand-in for the native viewable-package toolkit wrapper (LMVTKInterop): a viewable package unpacked in a folder. The toolkit's binary
// geometry format can't be had; this stand-in reads the package's meshes from the folder's "package.json":
// { "unit": "m", "geoReference": { "coordinateSystem": "...", "transformation": "..." },
//   "meshes": [ { "surface": "key", "name": "Ground", "vertices": [x, y, z, ...] } ] }  (three vertices a triangle).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LMVTKInterop
{
    public class LMVPackage
    {
        private readonly string m_path;
        private JObject m_package;

        public LMVPackage(string path)
        {
            m_path = path;
        }

        /// <summary>False when the folder holds no readable package.</summary>
        public bool Open()
        {
            var file = Path.Combine(m_path, "package.json");
            if (!File.Exists(file))
                return false;
            try
            {
                m_package = JObject.Parse(File.ReadAllText(file));
                return true;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return false;
            }
        }

        public void Close()
        {
            m_package = null;
        }

        public string GetUnit() => (string)m_package["unit"];

        /// <summary>The mesh indices of each surface, by the surface's key.</summary>
        public Dictionary<string, List<uint>> GetSurfaceInfoList()
        {
            var result = new Dictionary<string, List<uint>>();
            uint index = 0;
            foreach (var mesh in Meshes)
            {
                var key = (string)mesh["surface"] ?? (string)mesh["name"];
                if (!result.TryGetValue(key, out var list))
                    result[key] = list = new List<uint>();
                list.Add(index++);
            }
            return result;
        }

        public string GetSurfaceName(uint index) => (string)Meshes[(int)index]["name"];

        public List<List<double>> GetVertexList(uint index)
        {
            var values = Meshes[(int)index]["vertices"].Select(v => (double)v).ToList();
            var result = new List<List<double>>();
            for (int i = 0; i + 2 < values.Count; i += 3)
                result.Add(new List<double> { values[i], values[i + 1], values[i + 2] });
            return result;
        }

        public GeoReference GetGeoReference()
        {
            var geo = m_package["geoReference"];
            return new GeoReference { CoordinateSystem = (string)geo?["coordinateSystem"], Transformation = (string)geo?["transformation"] };
        }

        private List<JToken> Meshes => (m_package["meshes"] as JArray)?.ToList() ?? new List<JToken>();
    }
}
