// Stand-in for the host's API: what the named elements of a document's electrical settings (conductor sizes and
// properties, cable sizes and types) share: found by name, made with a name not yet taken, only inside a transaction.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Electrical
{
    internal static class ElectricalSettingElements
    {
        public static IList<T> All<T>(Document document) where T : Element =>
            document.AllElements.OfType<T>().OrderBy(e => e.Id.Value).ToList();

        public static T Get<T>(Document document, ElementId id) where T : Element => document.GetElement(id) as T;

        public static ElementId IdByName<T>(Document document, string name) where T : Element =>
            All<T>(document).FirstOrDefault(e => e.Name == name)?.Id ?? ElementId.InvalidElementId;

        /// <summary>A value kept in one of the element's parameters: a number, or an element id (invalid when unset).</summary>
        public static int Int(Element element, string name) =>
            element.ParameterValues.TryGetValue(name, out var value) ? System.Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture) : 0;

        public static ElementId Id(Element element, string name) =>
            element.ParameterValues.TryGetValue(name, out var value) && value is ElementId id ? id : ElementId.InvalidElementId;

        public static void Set(Element element, string name, object value)
        {
            if (!element.Document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document can only be changed inside a transaction.");
            }
            element.ParameterValues[name] = value;
        }

        /// <summary>A copy of the element under the first free name "its name N" (from 2).</summary>
        public static T Duplicate<T>(T element) where T : Element
        {
            var copy = (T)element.CopyState();
            var taken = new HashSet<string>(All<T>(element.Document).Select(e => e.Name));
            var number = 2;
            while (taken.Contains($"{element.Name} {number}")) number++;
            copy.Name = $"{element.Name} {number}";
            if (!element.Document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document can only be changed inside a transaction.");
            }
            element.Document.AddElement(copy);
            return copy;
        }

        /// <summary>Adds the element to the document under the first free name "baseName N".</summary>
        public static T Create<T>(Document document, T element, string baseName) where T : Element
        {
            if (!document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document can only be changed inside a transaction.");
            }
            var taken = new HashSet<string>(All<T>(document).Select(e => e.Name));
            var number = 1;
            while (taken.Contains($"{baseName} {number}")) number++;
            element.Name = $"{baseName} {number}";
            document.AddElement(element);
            return element;
        }
    }
}
