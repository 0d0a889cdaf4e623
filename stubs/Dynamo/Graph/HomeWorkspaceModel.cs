// Stand-in for the visual programming engine: the workspace of one graph, read from the graph file's JSON
// (nodes with their ports and values, connectors from an output port to an input port, nodes set as inputs and outputs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreNodeModels.Input;
using Dynamo.Applications.Models;
using Dynamo.Graph.Nodes;
using Dynamo.Models;
using Dynamo.Nodes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dynamo.Graph.Workspaces
{
    public class HomeWorkspaceModel
    {
        private readonly List<NodeModel> m_nodes = new List<NodeModel>();
        private JObject m_graph = new JObject();

        public IEnumerable<NodeModel> Nodes => m_nodes;
        public string FileName { get; private set; } = string.Empty;
        public string Name { get; private set; } = string.Empty;
        /// <summary>The graph's id in its file ("Uuid").</summary>
        public Guid Uuid { get; private set; }

        internal static HomeWorkspaceModel FromJson(string json, string fileName, DynamoModel model)
        {
            var graph = JObject.Parse(json);
            var workspace = new HomeWorkspaceModel { m_graph = graph, FileName = fileName ?? string.Empty };
            workspace.Name = (string)graph["Name"] ?? Path.GetFileNameWithoutExtension(workspace.FileName);
            workspace.Uuid = Guid.TryParse((string)graph["Uuid"], out var uuid) ? uuid : Guid.Empty;
            var views = (graph["View"]?["NodeViews"] as JArray ?? new JArray()).OfType<JObject>().ToDictionary(v => Id(v["Id"]));
            var inputs = new HashSet<Guid>((graph["Inputs"] as JArray ?? new JArray()).Select(i => Id(i["Id"])));
            var outputs = new HashSet<Guid>((graph["Outputs"] as JArray ?? new JArray()).Select(o => Id(o["Id"])));
            var ports = new Dictionary<string, NodeModel>();
            var inPorts = new List<(JObject node, NodeModel model)>();
            foreach (JObject node in graph["Nodes"] as JArray ?? new JArray())
            {
                var type = ((string)node["ConcreteType"] ?? string.Empty).Split(',')[0].Trim();
                NodeModel created = type == "CoreNodeModels.Input.DoubleSlider" ? new DoubleSlider()
                    : type == "Dynamo.Nodes.DSModelElementsSelection" || type == "Dynamo.Nodes.DSModelElementSelection"
                        ? new DSModelElementsSelection(model as RevitDynamoModel)
                        : new NodeModel();
                created.GUID = Id(node["Id"]);
                views.TryGetValue(created.GUID, out var view);
                created.Name = (string)view?["Name"] ?? (string)node["Name"] ?? type;
                created.IsSetAsInput = inputs.Contains(created.GUID) || (bool?)view?["IsSetAsInput"] == true;
                created.IsSetAsOutput = outputs.Contains(created.GUID) || (bool?)view?["IsSetAsOutput"] == true;
                created.Read(node);
                foreach (var port in node["Outputs"] as JArray ?? new JArray())
                {
                    ports[(string)port["Id"]] = created;
                }
                inPorts.Add((node, created));
                workspace.m_nodes.Add(created);
            }
            var connectors = (graph["Connectors"] as JArray ?? new JArray()).ToLookup(c => (string)c["End"], c => (string)c["Start"]);
            foreach (var (node, created) in inPorts)
            {
                foreach (var port in node["Inputs"] as JArray ?? new JArray())
                {
                    created.Upstream.AddRange(connectors[(string)port["Id"]].Where(ports.ContainsKey).Select(start => ports[start]));
                }
            }
            return workspace;
        }

        private static Guid Id(JToken id) => Guid.TryParse((string)id, out var guid) ? guid : Guid.Empty;

        /// <summary>Runs the graph: each node computes from the values flowing into it, upstream first.</summary>
        public void Run()
        {
            // Every node is computed at once on the calling thread, whatever the scheduler's mode,
            // whereas the engine's Run hands the update to its scheduler, which in asynchronous
            // mode finishes it after Run returns.
            var done = new Dictionary<NodeModel, object>();
            object Value(NodeModel node, HashSet<NodeModel> visiting)
            {
                if (done.TryGetValue(node, out var value))
                {
                    return value;
                }
                if (!visiting.Add(node))
                {
                    throw new InvalidOperationException($"The graph loops through the node {node.Name}.");
                }
                value = node.Evaluate(node.Upstream.Select(up => Value(up, visiting)).ToList());
                node.CachedValue = value;
                done[node] = value;
                return value;
            }
            foreach (var node in m_nodes)
            {
                Value(node, new HashSet<NodeModel>());
            }
        }

        /// <summary>Writes the graph, with its nodes' values as they are now, to the file.</summary>
        public void Save(string filePath, bool isBackup, object engine)
        {
            // isBackup and engine are ignored and FileName keeps its old value, whereas the
            // engine's Save, when the save is not a backup, takes the new path as the workspace's
            // FileName.
            foreach (JObject node in m_graph["Nodes"] as JArray ?? new JArray())
            {
                var guid = Id(node["Id"]);
                m_nodes.FirstOrDefault(n => n.GUID == guid)?.Write(node);
            }
            File.WriteAllText(filePath, m_graph.ToString(Formatting.Indented));
        }

        /// <summary>Removes every node.</summary>
        public void Clear() => m_nodes.Clear();
    }
}
