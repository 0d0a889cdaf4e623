// Stand-in for the host's API: a revision of the project; its description, date and place in the sequence are its parameters.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Revision : Element
    {
        public Revision(Document document) : base(document)
        {
        }

        public string Description => LookupParameter(nameof(Description))?.AsString() ?? string.Empty;
        public string RevisionDate => LookupParameter(nameof(RevisionDate))?.AsString() ?? string.Empty;
        public int SequenceNumber => LookupParameter(nameof(SequenceNumber))?.AsInteger() ?? 0;

        /// <summary>Every revision of the project, in sequence order.</summary>
        public static IList<ElementId> GetAllRevisionIds(Document document) =>
            new FilteredElementCollector(document).OfClass(typeof(Revision)).Cast<Revision>().OrderBy(r => r.SequenceNumber).Select(r => r.Id).ToList();
    }
}
