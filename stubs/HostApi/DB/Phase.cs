// Stand-in for the host's API: a phase of the project; its place in the sequence is its parameter.
namespace Autodesk.Revit.DB
{
    public class Phase : Element
    {
        public Phase(Document document) : base(document)
        {
        }

        /// <summary>Stand-in plumbing: the phase's place in the project's sequence of phases.</summary>
        public int SequenceNumber => LookupParameter(nameof(SequenceNumber))?.AsInteger() ?? 0;
    }
}
