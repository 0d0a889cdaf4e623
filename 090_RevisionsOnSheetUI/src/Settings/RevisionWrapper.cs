using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;

namespace RevisionsOnSheetUI.Settings
{
    /// <summary>
    /// One row of the dialog: a revision, and whether the selected sheets show it. A sheet shows a
    /// revision when a cloud of the revision is drawn on it, or when the revision was added by hand.
    /// </summary>
    public class RevisionWrapper : INotifyPropertyChanged
    {
        private readonly bool? m_initial;
        private bool? m_isRevisionOnSheet;

        public RevisionWrapper(Revision revision, IList<ViewSheet> sheets)
        {
            Revision = revision;
            int clouded = sheets.Count(sheet => CloudsOnSheet(sheet).Contains(revision.Id));
            int shown = sheets.Count(sheet => sheet.GetAllRevisionIds().Contains(revision.Id));

            // Clouds on every sheet keep the revision on them all; clouds on only some keep it on those.
            CanManuallyAddRevision = sheets.Count == 0 || clouded < sheets.Count;
            CloudsForceIndeterminate = clouded > 0 && clouded < sheets.Count;
            m_initial = shown == 0 ? false : shown == sheets.Count ? true : (bool?)null;
            m_isRevisionOnSheet = m_initial;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Revision Revision { get; }
        public string RevisionName => Revision.Description;
        public string RevisionDate => Revision.RevisionDate;
        public bool CanManuallyAddRevision { get; }
        public bool CloudsForceIndeterminate { get; }

        /// <summary>True when every selected sheet shows the revision, false when none does, null when some do.</summary>
        public bool? IsRevisionOnSheet
        {
            get { return m_isRevisionOnSheet; }
            set
            {
                if (m_isRevisionOnSheet != value)
                {
                    m_isRevisionOnSheet = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRevisionOnSheet)));
                }
            }
        }

        /// <summary>True when the row was set to another state than the sheets had.</summary>
        public bool IsChanged => m_isRevisionOnSheet != m_initial;

        private static IEnumerable<ElementId> CloudsOnSheet(ViewSheet sheet) =>
            new FilteredElementCollector(sheet.Document).OfClass(typeof(RevisionCloud)).Cast<RevisionCloud>()
                .Where(cloud => cloud.OwnerViewId == sheet.Id).Select(cloud => cloud.RevisionId);
    }
}
