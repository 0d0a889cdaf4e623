// Stand-in for the host's API: a parameter that the project adds to its elements; its element id is the parameter's id.
namespace Autodesk.Revit.DB
{
    public class ParameterElement : Element
    {
        public ParameterElement(Document document) : base(document)
        {
        }

        public Definition GetDefinition() => new InternalDefinition(Name);
    }
}
