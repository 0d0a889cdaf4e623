// Stand-in for the host's API: the categories of a document, by built-in category.
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class Categories
    {
        private readonly Document m_document;

        internal Categories(Document document)
        {
            m_document = document;
        }

        /// <summary>The document's category; a value that names no category of the host throws.</summary>
        public Category get_Item(BuiltInCategory category) => Category.IsBuiltInCategoryValid(category) ? Category.GetCategory(m_document, category)
            : throw new Autodesk.Revit.Exceptions.ArgumentException($"{category} is no category of the host.");

        /// <summary>Every category of the host, in the document.</summary>
        public CategoryNameMapIterator ForwardIterator() => new CategoryNameMapIterator(((BuiltInCategory[])System.Enum.GetValues(typeof(BuiltInCategory)))
            .Where(Category.IsBuiltInCategoryValid).Select(c => Category.GetCategory(m_document, c)).GetEnumerator());

        [System.Runtime.CompilerServices.IndexerName("Category")]
        public Category this[BuiltInCategory category] => get_Item(category);
    }
}
