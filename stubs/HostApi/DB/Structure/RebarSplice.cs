// Stand-in for the host's API: the splice at one end of a rebar set: the set spliced to it, the splice type and position.
// Kept in the model as the set's parameter "SpliceAtStart" / "SpliceAtEnd" ("childId;spliceTypeId;position;parallel").
using System;

namespace Autodesk.Revit.DB.Structure
{
    public class RebarSplice
    {
        private Rebar m_parent;
        private int m_end;
        private ElementId m_spliceTypeId;
        private RebarSplicePosition m_splicePosition;

        private RebarSplice(ElementId childRebarId, bool spliceDirParallelToDistribPath, ElementId spliceTypeId, RebarSplicePosition splicePosition)
        {
            ChildRebarId = childRebarId;
            SpliceDirParallelToDistribPath = spliceDirParallelToDistribPath;
            m_spliceTypeId = spliceTypeId;
            m_splicePosition = splicePosition;
        }

        /// <summary>Stand-in plumbing: the set on the other side of the splice.</summary>
        public ElementId ChildRebarId { get; }
        public bool SpliceDirParallelToDistribPath { get; }

        public ElementId SpliceTypeId
        {
            get => m_spliceTypeId;
            set { m_spliceTypeId = value; m_parent?.SetSpliceInformation(this, m_end); }
        }

        public RebarSplicePosition SplicePosition
        {
            get => m_splicePosition;
            set { m_splicePosition = value; m_parent?.SetSpliceInformation(this, m_end); }
        }

        public static RebarSplice CreateSpliceInfo(ElementId childRebarId, bool spliceDirParallelToDistribPath, ElementId spliceTypeId, RebarSplicePosition splicePosition) =>
            new RebarSplice(childRebarId, spliceDirParallelToDistribPath, spliceTypeId, splicePosition);

        /// <summary>The splice plane: at the end of the set's first bar, across the bar.</summary>
        public RebarSpliceGeometry GetRebarSpliceGeometry()
        {
            var bar = m_parent.BarCurve;
            return new RebarSpliceGeometry(bar.GetEndPoint(m_end), (bar.GetEndPoint(1) - bar.GetEndPoint(0)).Normalize());
        }

        internal string Write() => $"{ChildRebarId.Value};{m_spliceTypeId?.Value ?? -1};{m_splicePosition};{(SpliceDirParallelToDistribPath ? 1 : 0)}";

        internal static RebarSplice Read(Rebar parent, int end, string text)
        {
            var parts = text.Split(';');
            return new RebarSplice(new ElementId(long.Parse(parts[0])), parts[3] == "1", new ElementId(long.Parse(parts[1])),
                (RebarSplicePosition)Enum.Parse(typeof(RebarSplicePosition), parts[2])) { m_parent = parent, m_end = end };
        }
    }
}
