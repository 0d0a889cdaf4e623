// Stand-in for the script player's library: what the player program and the host exchange about graphs (JSON).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DynamoPlayer
{
    /// <summary>The graph a run opens: a file, or a graph's contents.</summary>
    [JsonConverter(typeof(GraphTargetConverter))]
    public abstract class GraphTarget
    {
        /// <summary>Opens the graph again even when it is the one open.</summary>
        public bool ForceReopen { get; set; }
    }

    public class PathGraphTarget : GraphTarget
    {
        public string Path { get; set; }
    }

    public class JsonGraphTarget : GraphTarget
    {
        public string Contents { get; set; }
    }

    /// <summary>A value given to an input node.</summary>
    public class NodeValue
    {
        public Guid NodeId { get; set; }
        public object Value { get; set; }
    }

    /// <summary>A run of a graph with values for its input nodes; the nodes of Select are picked by the user in the host first.</summary>
    public class RunGraph
    {
        public GraphTarget Target { get; set; }
        public List<NodeValue> Inputs { get; set; } = new List<NodeValue>();
        public List<Guid> Select { get; set; } = new List<Guid>();
        public bool ShowUI { get; set; }
    }

    /// <summary>A node of a graph as the player shows it, with its value.</summary>
    public class Node
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class NodeIssue
    {
        public Guid NodeId { get; set; }
        public string Message { get; set; }
    }

    public class GraphInfoOptions
    {
        public bool? Inputs { get; set; }
        public bool? Outputs { get; set; }
        public bool? Issues { get; set; }
        public bool? Status { get; set; }
        public bool? Dependencies { get; set; }
        public bool? Metadata { get; set; }
    }

    public class GraphInfo
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public List<Node> Inputs { get; set; }
        public List<Node> Outputs { get; set; }
        public List<NodeIssue> Issues { get; set; }
    }

    /// <summary>What a run came to: "completed" or "failed", with the graph's outputs and issues.</summary>
    public class GraphResult
    {
        public string Status { get; set; }
        public GraphInfo Info { get; set; }

        public string ToJson() => JsonConvert.SerializeObject(this);

        public static GraphResult FromJson(string json) => JsonConvert.DeserializeObject<GraphResult>(json);
    }

    /// <summary>A folder the engine may open graphs from.</summary>
    public class FolderPath
    {
        public string Path { get; set; }
    }

    public class FolderTrust
    {
        public string Path { get; set; }
        public bool IsTrusted { get; set; }
    }

    /// <summary>Reads a graph target as the kind its members say: a path, else contents.</summary>
    internal class GraphTargetConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(GraphTarget);
        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var json = Newtonsoft.Json.Linq.JObject.Load(reader);
            GraphTarget target = json["Path"] != null ? new PathGraphTarget() : (GraphTarget)new JsonGraphTarget();
            serializer.Populate(json.CreateReader(), target);
            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
    }
}
