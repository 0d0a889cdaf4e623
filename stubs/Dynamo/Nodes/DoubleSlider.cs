// Stand-in for the visual programming engine's core nodes: a number slider between its minimum and its maximum.
using System.Collections.Generic;
using System.Globalization;
using Dynamo.Graph.Nodes;
using Newtonsoft.Json.Linq;

namespace CoreNodeModels.Input
{
    public class DoubleSlider : NodeModel
    {
        public double Min { get; private set; }
        public double Max { get; private set; } = 100;
        public double Value { get; private set; }

        public override bool IsInputNode => true;

        protected override bool UpdateValueCore(UpdateValueParams updateValueParams)
        {
            // Only "Value" is taken in this stub; the engine's slider also takes "MinValue",
            // "MaxValue" and "Step".
            if (updateValueParams.PropertyName != "Value"
                || !double.TryParse(updateValueParams.PropertyValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            {
                return false;
            }
            Value = value;
            return true;
        }

        protected internal override object Evaluate(IList<object> inputs) => Value;

        protected internal override void Read(JObject node)
        {
            Min = (double?)node["MinimumValue"] ?? Min;
            Max = (double?)node["MaximumValue"] ?? Max;
            Value = (double?)node["InputValue"] ?? Min;
        }

        protected internal override void Write(JObject node)
        {
            node["MinimumValue"] = Min;
            node["MaximumValue"] = Max;
            node["InputValue"] = Value;
        }
    }
}
