using Newtonsoft.Json;
using System.IO;

namespace Autodesk.Revit.CloudWorksharing.ModelEditingPermissions.Serialization
{
    /// <summary>
    /// The json serializer to serialize/deserialize an AESnapshot to/from a file
    /// </summary>
    public class AESnapshotSerializer
    {
        /// <summary>
        /// The private member of json serializer
        /// </summary>
        private readonly JsonSerializer _serializer;
        
        /// <summary>
        /// AESnapshot serialization and deserialization
        /// </summary>
        public AESnapshotSerializer()
        {
            // Unknown JSON members are ignored, so snapshots carrying extra fields still
            // deserialize instead of throwing.
            _serializer = new JsonSerializer
            {
                NullValueHandling = NullValueHandling.Include,
                Formatting = Formatting.None,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };
        }

        /// <summary>
        /// Serialize the given AESnapshot instance to the given path
        /// </summary>
        /// <param name="path">The file to write to</param>
        /// <param name="aeSnapshot">The snapshot to write</param>
        public void Serialize(string path, AESnapshot aeSnapshot)
        {
            // StreamWriter overwrites an existing file at path; nested usings flush and close the
            // JSON writer before the stream.
            using (StreamWriter stream = new StreamWriter(path))
            {
                using (JsonTextWriter jsonWriter = new JsonTextWriter(stream))
                {
                    _serializer.Serialize(jsonWriter, aeSnapshot);
                }
            }
        }

        /// <summary>
        /// Deserialize the file at given path into AESnapshot
        /// </summary>
        /// <param name="path">The file to read from</param>
        /// <returns>The deserialized snapshot, or null if the file holds none</returns>
        public AESnapshot? Deserialize(string path)
        {
            using (StreamReader stream = new StreamReader(path))
            {
                using (JsonTextReader jsonReader = new JsonTextReader(stream))
                {
                    // Returns null when the file holds no JSON value, for example an empty
                    // download; the service treats that as a failed snapshot.
                    return _serializer.Deserialize<AESnapshot>(jsonReader);
                }
            }
        }
    }
}
