// Stand-in for the host's API: the definition of a parameter of the host or of the project, found by the parameter's id.
using System;

namespace Autodesk.Revit.DB
{
    public class InternalDefinition : Definition
    {
        internal InternalDefinition(string name) : base(name)
        {
        }

        /// <summary>A built-in parameter's definition, or a project parameter's (a <see cref="ParameterElement"/>); null for any other id.</summary>
        public static InternalDefinition GetParamDef(Document document, ElementId parameterId)
        {
            var name = NameOf(document, parameterId);
            return name == null ? null : new InternalDefinition(name);
        }

        /// <summary>Stand-in plumbing: the name under which elements keep the parameter's value; null when the id names none.</summary>
        internal static string NameOf(Document document, ElementId parameterId) =>
            parameterId.Value >= int.MinValue && parameterId.Value < 0 && Enum.IsDefined(typeof(BuiltInParameter), (int)parameterId.Value)
                ? ((BuiltInParameter)(int)parameterId.Value).ToString()
                : (document.GetElement(parameterId) as ParameterElement)?.Name;

        /// <summary>Stand-in plumbing: the id of the parameter that elements keep under this name; null when none.</summary>
        internal static ElementId IdOf(Document document, string name) =>
            Enum.TryParse(name, out BuiltInParameter builtIn) && Enum.IsDefined(typeof(BuiltInParameter), builtIn) ? new ElementId(builtIn)
                : System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<ParameterElement>(document.AllElements), p => p.Name == name)?.Id;
    }
}
