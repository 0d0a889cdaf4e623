// Stand-in for the visual programming engine's host nodes: a node that selects host elements. Its value is the
// selected elements' unique ids; picking takes what the user has selected in the host.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Dynamo.Applications.Models;
using Dynamo.Graph.Nodes;
using Newtonsoft.Json.Linq;

namespace Dynamo.Nodes
{
    public class ElementSelection<T> : NodeModel where T : Element
    {
        private readonly RevitDynamoModel m_model;
        private List<string> m_uniqueIds = new List<string>();

        internal ElementSelection(RevitDynamoModel model)
        {
            m_model = model;
        }

        public override bool IsInputNode => true;

        /// <summary>The selected elements that the model's document still holds.</summary>
        public IEnumerable<T> SelectionResults => m_uniqueIds.Select(id => m_model?.Document?.GetElement(id)).OfType<T>().ToList();

        /// <summary>Lets the user pick the elements in the host: the host's selection becomes the node's.</summary>
        public void Select(object parameter)
        {
            var selection = m_model?.Application?.ActiveUIDocument?.Selection
                ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("No host document to pick from.");
            UpdateSelection(selection.GetElementIds().Select(id => m_model.Document.GetElement(id)).OfType<T>());
        }

        public void UpdateSelection(IEnumerable<Element> elements) => m_uniqueIds = elements.OfType<T>().Select(e => e.UniqueId).ToList();

        /// <summary>"Value" is the unique ids, separated by commas.</summary>
        protected override bool UpdateValueCore(UpdateValueParams updateValueParams)
        {
            if (updateValueParams.PropertyName != "Value")
            {
                return false;
            }
            m_uniqueIds = (updateValueParams.PropertyValue ?? string.Empty).Split(',').Select(id => id.Trim()).Where(id => id.Length > 0).ToList();
            return true;
        }

        protected internal override object Evaluate(IList<object> inputs) => SelectionResults.Select(e => e.UniqueId).ToList();

        protected internal override void Read(JObject node) =>
            m_uniqueIds = (node["InstanceId"] as JArray ?? new JArray()).Select(id => (string)id).ToList();

        protected internal override void Write(JObject node) => node["InstanceId"] = new JArray(m_uniqueIds);
    }
}
