// Stand-in for the native design metadata SDK: where its "native" nodes live. A node is a JSON object; the pointer
// the SDK hands out is a block of unmanaged memory holding the node's handle in this table.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;

namespace autodesk.cloudplatform.designmetadata
{
    internal static class NodeTable
    {
        private static readonly object s_lock = new object();
        private static readonly Dictionary<int, (JObject Node, int Document)> s_nodes = new Dictionary<int, (JObject, int)>();
        private static readonly Dictionary<JObject, IntPtr> s_pointers = new Dictionary<JObject, IntPtr>();
        private static int s_next;

        /// <summary>The pointer of a node of a document, made the first time it is asked for.</summary>
        public static unsafe IntPtr PointerOf(JObject node, int document)
        {
            lock (s_lock)
            {
                if (s_pointers.TryGetValue(node, out var pointer))
                {
                    return pointer;
                }
                int handle = ++s_next;
                s_nodes[handle] = (node, document == 0 ? handle : document);
                pointer = Marshal.AllocHGlobal(sizeof(int));
                *(int*)pointer = handle;
                s_pointers[node] = pointer;
                return pointer;
            }
        }

        public static unsafe JObject NodeOf(void* pointer) => Entry(pointer).Node;

        public static unsafe int DocumentOf(void* pointer) => Entry(pointer).Document;

        private static unsafe (JObject Node, int Document) Entry(void* pointer)
        {
            lock (s_lock)
            {
                if (pointer == null || !s_nodes.TryGetValue(*(int*)pointer, out var entry))
                {
                    throw new InvalidOperationException("The design metadata node was released.");
                }
                return entry;
            }
        }

        /// <summary>Frees every node of a document.</summary>
        public static void Release(int document)
        {
            lock (s_lock)
            {
                var handles = new List<int>();
                foreach (var pair in s_nodes)
                {
                    if (pair.Value.Document == document)
                    {
                        handles.Add(pair.Key);
                    }
                }
                foreach (var handle in handles)
                {
                    var node = s_nodes[handle].Node;
                    Marshal.FreeHGlobal(s_pointers[node]);
                    s_pointers.Remove(node);
                    s_nodes.Remove(handle);
                }
            }
        }
    }
}
