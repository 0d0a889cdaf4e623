// Stand-in for the host's API: a type of elements (an element's type is the one its parameter TypeId names).
namespace Autodesk.Revit.DB
{
    public class ElementType : Element
    {
        public ElementType(Document document) : base(document)
        {
        }

        /// <summary>A copy of this type under a new name; a name another type of the same class has is refused.</summary>
        public virtual ElementType Duplicate(string name)
        {
            if (string.IsNullOrEmpty(name) || System.Linq.Enumerable.Any(Document.AllElements, e => e.GetType() == GetType() && e.Name == name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The name is already in use.", nameof(name));
            }
            var copy = (ElementType)CopyState();
            copy.Name = name;
            Document.AddElement(copy);
            return copy;
        }
    }
}
