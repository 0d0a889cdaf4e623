// Stand-in for the visual programming engine: a node of a graph. The engine's node library is not rebuilt: a node
// passes on what flows into it (one input as it is, several as a list), an input node its own value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Dynamo.Graph.Nodes
{
    public class NodeModel
    {
        public Guid GUID { get; internal set; }
        public string Name { get; internal set; }
        /// <summary>Whether the node takes a value from the user (it has no inputs of its own).</summary>
        public virtual bool IsInputNode => Upstream.Count == 0;
        public bool IsSetAsInput { get; internal set; }
        public bool IsSetAsOutput { get; internal set; }
        /// <summary>The value the node computed in the last run.</summary>
        public object CachedValue { get; internal set; }
        /// <summary>The node's own value (an input node's).</summary>
        public object InputValue { get; internal set; }

        /// <summary>The nodes whose outputs flow into this one, in the order of its inputs.</summary>
        internal List<NodeModel> Upstream { get; } = new List<NodeModel>();

        /// <summary>Sets a property from its text; only "Value" is known, taken as a number when it reads as one.</summary>
        public bool UpdateValue(UpdateValueParams updateValueParams) => UpdateValueCore(updateValueParams);

        protected virtual bool UpdateValueCore(UpdateValueParams updateValueParams)
        {
            if (updateValueParams.PropertyName != "Value")
            {
                return false;
            }
            InputValue = double.TryParse(updateValueParams.PropertyValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)
                ? (object)number : updateValueParams.PropertyValue;
            return true;
        }

        /// <summary>What the node computes from the values flowing in.</summary>
        protected internal virtual object Evaluate(IList<object> inputs) =>
            inputs.Count == 0 ? InputValue : inputs.Count == 1 ? inputs[0] : inputs.ToList();

        /// <summary>Reads the node's own values from its place in the graph file.</summary>
        protected internal virtual void Read(JObject node) => InputValue = node["InputValue"]?.ToObject<object>();

        /// <summary>Writes the node's own values back into its place in the graph file.</summary>
        protected internal virtual void Write(JObject node)
        {
            if (InputValue != null) node["InputValue"] = JToken.FromObject(InputValue);
        }
    }
}
