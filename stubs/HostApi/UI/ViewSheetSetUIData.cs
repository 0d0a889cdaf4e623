// Stand-in for the host's API: what the host's print and export hand the view sheet set dialog: the saved sets it may create,
// save, rename and delete (inside the dialog's transaction), the in-session set, which the host sorts when it sorts itself,
// and the set the host prints once the dialog closes (the default set, else the in-session one).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class ViewSheetSetUIData
    {
        private readonly Document m_document;
        private readonly IntPtr m_parent;
        private IList<ElementId> m_inSessionViewIds = new List<ElementId>();
        private bool m_inSessionIsAutoSort;
        private ElementId m_inSessionSheetSchemaId = ElementId.InvalidElementId;
        private ElementId m_inSessionViewSchemaId = ElementId.InvalidElementId;
        private ElementId m_defaultId = ElementId.InvalidElementId;

        /// <summary>Stand-in plumbing: the host makes it for its print or export dialog.</summary>
        public ViewSheetSetUIData(Document document, IntPtr parent)
        {
            m_document = document;
            m_parent = parent;
        }

        /// <summary>Stand-in plumbing: whether the dialog asked the host to use the set it left current.</summary>
        public bool UsesCurrentElement { get; private set; }

        public IntPtr GetParentHwnd() => m_parent;

        public ElementId GetDefaultViewSheetSetId() => m_defaultId;

        public void SetDefaultViewSheetSetId(ElementId id) => m_defaultId = id == ElementId.InvalidElementId || m_document.GetElement(id) is ViewSheetSet
            ? id : throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not of a view sheet set.");

        public IList<ElementId> GetInSessionViewIds() => m_inSessionIsAutoSort
            ? BrowserOrganization.Sort(m_document, m_inSessionViewIds, m_inSessionSheetSchemaId, m_inSessionViewSchemaId)
            : m_inSessionViewIds.ToList();

        public void SetInSessionViewIds(IList<ElementId> viewIds) => m_inSessionViewIds = viewIds.ToList();
        public bool GetInSessionIsAutoSortMode() => m_inSessionIsAutoSort;
        public void SetInSessionIsAutoSortMode(bool isAutoSort) => m_inSessionIsAutoSort = isAutoSort;
        public ElementId GetInSessionSheetSchemaId() => m_inSessionSheetSchemaId;
        public ElementId GetInSessionViewSchemaId() => m_inSessionViewSchemaId;

        public void SetInSessionAutoSortSchemas(ElementId sheetSchemaId, ElementId viewSchemaId)
        {
            m_inSessionSheetSchemaId = sheetSchemaId;
            m_inSessionViewSchemaId = viewSchemaId;
        }

        /// <summary>The host prints the set the dialog left current.</summary>
        public void UseCurrentElement() => UsesCurrentElement = true;

        /// <summary>A new set in the user's order; an invalid id when the name is taken or not valid.</summary>
        public ElementId Create(string name, IList<ElementId> viewIds) => Create(name, viewIds, false, ElementId.InvalidElementId, ElementId.InvalidElementId);

        /// <summary>A new set that sorts itself by the two organizations.</summary>
        public ElementId Create(string name, ElementId sheetSchemaId, ElementId viewSchemaId, IList<ElementId> viewIds) => Create(name, viewIds, true, sheetSchemaId, viewSchemaId);

        public bool Save(ElementId id, IList<ElementId> viewIds) => Save(id, viewIds, false, ElementId.InvalidElementId, ElementId.InvalidElementId);

        public bool Save(ElementId id, ElementId sheetSchemaId, ElementId viewSchemaId, IList<ElementId> viewIds) => Save(id, viewIds, true, sheetSchemaId, viewSchemaId);

        /// <summary>False when the name is taken by another set or not valid.</summary>
        public bool Rename(ElementId id, string name)
        {
            if (!(Set(id) is ViewSheetSet set) || !Available(name, id))
            {
                return false;
            }
            set.Name = name;
            return true;
        }

        public bool Delete(ElementId id)
        {
            if (Set(id) == null)
            {
                return false;
            }
            m_document.Delete(id);
            if (m_defaultId == id)
            {
                m_defaultId = ElementId.InvalidElementId;
            }
            return true;
        }

        private ElementId Create(string name, IList<ElementId> viewIds, bool isAutomatic, ElementId sheetSchemaId, ElementId viewSchemaId)
        {
            if (!m_document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document can be changed only inside a transaction.");
            }
            if (!Available(name, ElementId.InvalidElementId))
            {
                return ElementId.InvalidElementId;
            }
            var set = new ViewSheetSet(m_document) { Name = name };
            m_document.AddElement(set);
            set.Set(viewIds, isAutomatic, sheetSchemaId, viewSchemaId);
            return set.Id;
        }

        private bool Save(ElementId id, IList<ElementId> viewIds, bool isAutomatic, ElementId sheetSchemaId, ElementId viewSchemaId)
        {
            if (!(Set(id) is ViewSheetSet set))
            {
                return false;
            }
            set.Set(viewIds, isAutomatic, sheetSchemaId, viewSchemaId);
            return true;
        }

        /// <summary>The set of the id, inside a transaction only.</summary>
        private ViewSheetSet Set(ElementId id) => m_document.IsModifiable ? m_document.GetElement(id) as ViewSheetSet
            : throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document can be changed only inside a transaction.");

        private bool Available(string name, ElementId except) => NamingUtils.IsValidName(name)
            && !m_document.AllElements.OfType<ViewSheetSet>().Any(s => s.Id != except && string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
    }
}
