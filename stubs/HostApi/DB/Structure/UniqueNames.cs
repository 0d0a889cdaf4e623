// Stand-in for the host's API: the rule that loads' cases, natures, usages and combinations each keep unique names.
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    internal static class UniqueNames
    {
        /// <summary>True when another element of the same class in the document already has the name.</summary>
        internal static bool IsTaken(Document document, Element element, string name) =>
            document != null && document.AllElements.Any(other => other != element && other.GetType() == element.GetType() && other.Name == name);

        /// <summary>A rename to a name that is taken fails, as the host refuses it.</summary>
        internal static void CheckRename(Element element, string name)
        {
            if (IsTaken(element.Document, element, name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("Name must be unique.");
            }
        }

        /// <summary>Adds a new element under its name, unless the name is taken.</summary>
        internal static T Add<T>(Document document, T element, string name) where T : Element
        {
            if (IsTaken(document, element, name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The given name is not unique.");
            }
            element.ParameterStore["Name"] = name;
            document.AddElement(element);
            return element;
        }
    }
}
