using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;

namespace RevisionsOnSheetUI.Settings
{
    /// <summary>
    /// The dialog's data: a row for every revision of the project over the selected sheets; SaveChanges
    /// writes the rows the user changed to the sheets' hand-added revisions, in one transaction.
    /// </summary>
    public class RevisionsOnSheetSettingsBinding
    {
        private readonly Document m_document;
        private readonly List<ViewSheet> m_sheets;

        public RevisionsOnSheetSettingsBinding(Document doc, List<ViewSheet> sheets)
        {
            m_document = doc;
            m_sheets = sheets;
            Revisions = new ObservableCollection<RevisionWrapper>(
                Revision.GetAllRevisionIds(doc).Select(id => new RevisionWrapper((Revision)doc.GetElement(id), sheets)));
        }

        public ObservableCollection<RevisionWrapper> Revisions { get; }

        /// <summary>
        /// A row set on adds its revision to every sheet; a row set off or indeterminate takes it off every
        /// sheet where it was added by hand, so only the sheets with its clouds keep it.
        /// </summary>
        public void SaveChanges()
        {
            List<RevisionWrapper> changed = Revisions.Where(row => row.IsChanged).ToList();
            if (changed.Count == 0)
            {
                return;
            }

            using (Transaction transaction = new Transaction(m_document, "Revisions on Sheet"))
            {
                transaction.Start();
                foreach (ViewSheet sheet in m_sheets)
                {
                    HashSet<ElementId> added = new HashSet<ElementId>(sheet.GetAdditionalRevisionIds());
                    foreach (RevisionWrapper row in changed)
                    {
                        if (row.IsRevisionOnSheet == true)
                        {
                            added.Add(row.Revision.Id);
                        }
                        else
                        {
                            added.Remove(row.Revision.Id);
                        }
                    }
                    sheet.SetAdditionalRevisionIds(added);
                }
                transaction.Commit();
            }
        }
    }
}
