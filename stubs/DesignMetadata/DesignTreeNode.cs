// Stand-in for the native design metadata SDK: a node of the design tree (bubble), with its attributes, children and
// messages.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace autodesk.cloudplatform.designmetadata
{
    public struct DesignTreeNode
    {
        private int m_handle;

        /// <summary>The child whose attribute has the value, else null.</summary>
        public static unsafe DesignTreeNode* FindChild(DesignTreeNode* parent, string attribute, string value)
        {
            var children = NodeTable.NodeOf(parent)["children"] as JArray;
            var child = children?.OfType<JObject>().FirstOrDefault(c => (string)c[attribute] == value);
            return child == null ? null : (DesignTreeNode*)NodeTable.PointerOf(child, NodeTable.DocumentOf(parent));
        }

        /// <summary>A new child of the type, last among the parent's children.</summary>
        public static unsafe DesignTreeNode* AddChild(DesignTreeNode* parent, string type)
        {
            var node = NodeTable.NodeOf(parent);
            if (!(node["children"] is JArray children))
            {
                node["children"] = children = new JArray();
            }
            var child = new JObject { ["type"] = type };
            children.Add(child);
            return (DesignTreeNode*)NodeTable.PointerOf(child, NodeTable.DocumentOf(parent));
        }

        public static unsafe string GetAttribute(DesignTreeNode* node, string name)
        {
            return (string)NodeTable.NodeOf(node)[name];
        }

        public static unsafe void SetAttribute(DesignTreeNode* node, string name, string value)
        {
            NodeTable.NodeOf(node)[name] = value;
        }

        public static unsafe void SetAttribute(DesignTreeNode* node, string name, bool value)
        {
            NodeTable.NodeOf(node)[name] = value;
        }

        public static unsafe void SetAttribute(DesignTreeNode* node, string name, IEnumerable<double> values)
        {
            NodeTable.NodeOf(node)[name] = new JArray(values.Cast<object>().ToArray());
        }

        public static unsafe void SetAttribute(DesignTreeNode* node, string name, IEnumerable<string> values)
        {
            NodeTable.NodeOf(node)[name] = new JArray(values.Cast<object>().ToArray());
        }

        /// <summary>A property of the node in a category (the node's "properties" object).</summary>
        public static unsafe void SetProperty(DesignTreeNode* node, string category, string name, JToken value)
        {
            var target = NodeTable.NodeOf(node);
            if (!(target["properties"] is JObject properties))
            {
                target["properties"] = properties = new JObject();
            }
            if (!(properties[category] is JObject values))
            {
                properties[category] = values = new JObject();
            }
            values[name] = value;
        }

        /// <summary>The node's messages, replacing those it had: type, code and text of each.</summary>
        public static unsafe void SetMessages(DesignTreeNode* node, IEnumerable<(string Type, string Code, string Message)> messages)
        {
            var list = new JArray(messages.Select(m => new JObject { ["type"] = m.Type, ["code"] = m.Code, ["message"] = m.Message }));
            var target = NodeTable.NodeOf(node);
            if (list.Count == 0)
            {
                target.Remove("messages");
            }
            else
            {
                target["messages"] = list;
            }
        }
    }
}
