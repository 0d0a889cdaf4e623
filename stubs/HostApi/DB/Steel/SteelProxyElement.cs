// Stand-in for the host's API: an element that stands in the host model for a steel object (a plate, a bolt pattern, a cut), in the structural connections category; its kind is kept in its parameters.
namespace Autodesk.Revit.DB.Steel
{
    public class SteelProxyElement : Element
    {
        private const string TypeKey = "SteelGeomObjectType";

        public SteelProxyElement(Document document) : base(document)
        {
            Category = Category.GetCategory(document, BuiltInCategory.OST_StructConnections);
        }

        /// <summary>Stand-in plumbing: the kind of steel object the element stands for.</summary>
        public GeomObjectType GeomObjectType =>
            ParameterStore.TryGetValue(TypeKey, out var type) && System.Enum.TryParse(type as string, out GeomObjectType kind) ? kind : GeomObjectType.Unknown;

        /// <summary>A new element of the kind, added to the document.</summary>
        public static SteelProxyElement Create(Document document, GeomObjectType type)
        {
            var proxy = new SteelProxyElement(document) { Name = type.ToString() };
            proxy.ParameterStore[TypeKey] = type.ToString();
            document.AddElement(proxy);
            return proxy;
        }
    }
}
