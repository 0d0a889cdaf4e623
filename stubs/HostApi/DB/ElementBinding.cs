// Stand-in for the host's API: a parameter bound to elements of some categories.
namespace Autodesk.Revit.DB
{
    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories)
        {
            Categories = categories;
        }

        public CategorySet Categories { get; set; }
    }
}
