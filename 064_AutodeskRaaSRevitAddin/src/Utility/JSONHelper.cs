using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Autodesk.RaaS.RevitAddin.Utility
{
    /// <summary>JSON of data contracts: only the members marked DataMember are written.</summary>
    internal static class JSONHelper
    {
        public static string ToJson<T>(T value)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(T)).WriteObject(stream, value);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
