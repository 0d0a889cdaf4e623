// Stand-in for the visual programming engine: a change of one of a node's properties, as text.
namespace Dynamo.Graph.Nodes
{
    public class UpdateValueParams
    {
        public UpdateValueParams(string propertyName, string propertyValue)
        {
            PropertyName = propertyName;
            PropertyValue = propertyValue;
        }

        public string PropertyName { get; }
        public string PropertyValue { get; }
    }
}
