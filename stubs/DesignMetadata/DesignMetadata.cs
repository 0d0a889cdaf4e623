// Stand-in for the native design metadata SDK: a design description (bubble) file, whose root is a design tree node.
// Opening a file that exists reads its tree back, so later writes update the nodes that earlier ones made.
using System.IO;
using Newtonsoft.Json.Linq;

namespace autodesk.cloudplatform.designmetadata
{
    public struct DesignMetadata
    {
        private DesignTreeNode m_root;

        public static unsafe DesignMetadata* Open(string file)
        {
            var root = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject { ["type"] = "design" };
            var pointer = (DesignMetadata*)NodeTable.PointerOf(root, 0);
            s_files[NodeTable.DocumentOf(pointer)] = file;
            return pointer;
        }

        /// <summary>Writes the tree to its file.</summary>
        public static unsafe void Save(DesignMetadata* metadata)
        {
            var file = s_files[NodeTable.DocumentOf(metadata)];
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllText(file, NodeTable.NodeOf(metadata).ToString());
        }

        /// <summary>Frees the tree's nodes.</summary>
        public static unsafe void Release(DesignMetadata* metadata)
        {
            int document = NodeTable.DocumentOf(metadata);
            s_files.TryRemove(document, out _);
            NodeTable.Release(document);
        }

        private static readonly System.Collections.Concurrent.ConcurrentDictionary<int, string> s_files =
            new System.Collections.Concurrent.ConcurrentDictionary<int, string>();
    }
}
