// Stand-in for the host's API: SharedParameterElement, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public class SharedParameterElement : global::Autodesk.Revit.DB.Element
    {
        public SharedParameterElement(global::Autodesk.Revit.DB.Document document) : base(document) { }
        public global::Autodesk.Revit.DB.BuiltInParameter GuidValue { get; set; }
    }
}
