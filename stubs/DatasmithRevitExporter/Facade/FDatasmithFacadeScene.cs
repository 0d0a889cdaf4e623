// Stand-in for the outside native scene facade: the scene of a 3D view (its model elements as actors) written as a plain XML
// scene file, once the exporter has started.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;

namespace DatasmithFacadeCSharp
{
    public class FDatasmithFacadeScene
    {
        private readonly string m_name;
        private readonly List<XElement> m_actors = new List<XElement>();

        /// <summary>The facade works only once the exporter started its engine.</summary>
        public FDatasmithFacadeScene(string name)
        {
            if (!DatasmithRevitExporter.DatasmithRevitApplication.IsInitialized)
            {
                throw new System.InvalidOperationException("The scene exporter is not initialized.");
            }
            m_name = name;
        }

        public int ActorCount => m_actors.Count;

        /// <summary>The document's placed model elements, which a 3D view shows (views and types have no place).</summary>
        public static FDatasmithFacadeScene FromView(Document document, View3D view)
        {
            var scene = new FDatasmithFacadeScene(view.Name);
            foreach (Element element in document.AllElements.Where(e => !(e is View) && e.Category?.CategoryType == CategoryType.Model && e.Location != null))
            {
                scene.AddActor(element);
            }
            return scene;
        }

        public void AddActor(Element element)
        {
            var actor = new XElement("Actor", new XAttribute("name", element.Id.Value), new XAttribute("label", element.Name),
                new XAttribute("layer", element.Category?.Name ?? string.Empty));
            XYZ point = (element.Location as LocationPoint)?.Point ?? (element.Location as LocationCurve)?.Curve.GetEndPoint(0);
            if (point != null)
            {
                actor.Add(new XElement("Transform", new XAttribute("tx", point.X), new XAttribute("ty", point.Y), new XAttribute("tz", point.Z)));
            }
            Element type = element.Document.GetElement(element.GetTypeId());
            System.Guid substitution = DatasmithRevitExporter.RenderingSubstitutionUtils.GetGuidFromFamilySymbol(type);
            if (substitution != System.Guid.Empty)
            {
                actor.Add(new XElement("Substitution", new XAttribute("guid", substitution)));
            }
            m_actors.Add(actor);
        }

        public string ToXml() => new XDocument(new XElement("DatasmithUnrealScene", new XAttribute("name", m_name), m_actors)).ToString();
    }
}
