// Stand-in for the host's API: the named view/sheet sets of a document: the current one is saved, saved under a new name, renamed or deleted (inside a transaction).
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ViewSheetSetting
    {
        private readonly Document m_document;
        private IViewSheetSet m_current;

        internal ViewSheetSetting(Document document)
        {
            m_document = document;
            m_current = InSession;
        }

        public InSessionViewSheetSet InSession { get; } = new InSessionViewSheetSet();

        public IViewSheetSet CurrentViewSheetSet
        {
            get => m_current;
            set => m_current = value ?? InSession;
        }

        /// <summary>Saves the current set's views under a new name; the new set becomes current. False when the name is taken.</summary>
        public bool SaveAs(string newName)
        {
            CheckModifiable();
            if (string.IsNullOrEmpty(newName) || Named(newName) != null)
            {
                return false;
            }
            var set = new ViewSheetSet(m_document) { Name = newName };
            m_document.AddElement(set);
            set.Set(m_current.OrderedViewList.Select(v => v.Id).ToList(), false, ElementId.InvalidElementId, ElementId.InvalidElementId);
            m_current = set;
            return true;
        }

        /// <summary>The current set keeps its views (they were set on it); false for the in-session set.</summary>
        public bool Save()
        {
            CheckModifiable();
            return m_current is ViewSheetSet;
        }

        public bool Rename(string newName)
        {
            CheckModifiable();
            if (!(m_current is ViewSheetSet set) || string.IsNullOrEmpty(newName) || Named(newName) != null)
            {
                return false;
            }
            set.Name = newName;
            return true;
        }

        public bool Delete()
        {
            CheckModifiable();
            if (!(m_current is ViewSheetSet set))
            {
                return false;
            }
            m_document.Delete(set.Id);
            m_current = InSession;
            return true;
        }

        private ViewSheetSet Named(string name) => m_document.AllElements.OfType<ViewSheetSet>().FirstOrDefault(s => s.Name == name);

        private void CheckModifiable()
        {
            if (!m_document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document can be changed only inside a transaction.");
            }
        }
    }
}
