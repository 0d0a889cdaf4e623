// Stand-in for the visual programming engine's host nodes: the node that selects several model elements.
using Autodesk.Revit.DB;
using Dynamo.Applications.Models;

namespace Dynamo.Nodes
{
    public class DSModelElementsSelection : ElementSelection<Element>
    {
        internal DSModelElementsSelection(RevitDynamoModel model) : base(model)
        {
        }
    }
}
