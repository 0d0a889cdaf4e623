using System;
using System.Collections.Generic;
using System.ComponentModel;
using Autodesk.ProcessPower.P360.Data;

namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// A flat copy of a part row's values with public fields, for export. Values are captured at
    /// construction.
    /// </summary>
    public class PartInfoViewModelExporter
    {
        public string PartTag;

        public string PartType;

        public string PartId;

        public string LineId;

        public PartRowType RowType;

        public int Index;

        public PartStatus MappingStatus;

        public double Progress;

        private PartInfoViewModelExporter()
        {
        }

        public PartInfoViewModelExporter(PartInfoViewModel partInfoViewModel)
        {
            PartTag = partInfoViewModel.PartTag;
            PartType = partInfoViewModel.PartType;
            PartId = partInfoViewModel.PartId;
            LineId = partInfoViewModel.LineId;
            RowType = partInfoViewModel.RowType;
            Index = partInfoViewModel.Index;
            MappingStatus = partInfoViewModel.MappingStatus;
            Progress = partInfoViewModel.Progress;
        }
    }

    /// <summary>
    /// One entry of a line group's part list: a part row, or a pipe line row at a position
    /// (Index) between the line's inline parts. Its mapping to the model is the host's answer,
    /// kept until cleared.
    /// </summary>
    public class PartInfoViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Where the entry stands in its list: the line group's start part, an inline entry, or
        /// its end part.
        /// </summary>
        public enum PartEndType
        {
            Start,
            Inline,
            End
        }

        /// <param name="lineId">The line group the list belongs to.</param>
        /// <param name="partRow">The part or pipe line row.</param>
        /// <param name="rowType">What the row is mapped as.</param>
        /// <param name="index">The position on the pipe line, -1 for a part.</param>
        /// <param name="endType">Start, inline or end of the list.</param>
        /// <param name="isBranch">A line of the group that branches off here.</param>
        /// <param name="isDiffLineGroup">A line that is not in the expanded group.</param>
        public PartInfoViewModel(string lineId, PnIdPart partRow, PartRowType rowType, int index, PartEndType endType, bool isBranch, bool isDiffLineGroup)
        {
            LineId = lineId;
            PartRow = partRow;
            RowType = rowType;
            Index = index;
            EndType = endType;
            IsBranch = isBranch;
            IsDiffLineGroup = isDiffLineGroup;
            _MappingStatus = PartStatus.None;
        }

        public string LineId { get; private set; }
        public PnIdPart PartRow { get; private set; }
        public PartRowType RowType { get; private set; }
        public int Index { get; private set; }
        public PartEndType EndType { get; private set; }
        public bool IsBranch { get; private set; }
        public bool IsDiffLineGroup { get; private set; }

        public string PartId
        {
            get { return PartRow.Id; }
        }

        public string PartTag
        {
            get { return GetProperty("Tag"); }
        }

        /// <summary>
        /// The row's class in the diagram, e.g. "GateValve".
        /// </summary>
        public string ClassName
        {
            get { return GetProperty("PnPClassName"); }
        }

        public string PartType
        {
            get { return ClassName; }
        }

        /// <summary>
        /// The host's status of the part in the model, asked once and kept until cleared. NotMapped
        /// without a host.
        /// </summary>
        public PartStatus MappingStatus
        {
            get
            {
                if (_MappingStatus == PartStatus.None)
                {
                    if (ClientApp.HostApp == null)
                        return PartStatus.NotMapped;
                    _MappingStatus = ClientApp.HostApp.GetPartStatus(this);
                }
                return _MappingStatus;
            }
        }

        /// <summary>
        /// The properties that don't match, for a part mapped with issues; else null.
        /// </summary>
        public List<PnIdRevitPropertyMapping> MappingStatusElaboration
        {
            get
            {
                if (MappingStatus != PartStatus.MappedWithIssues)
                    return null;
                return ClientApp.HostApp.GetPartMatchStatus(this);
            }
        }

        /// <summary>
        /// How far the part is modeled: 1 when mapped or ignored, 0.5 when mapped with issues, else 0.
        /// </summary>
        public double Progress
        {
            get
            {
                switch (MappingStatus)
                {
                    case PartStatus.Mapped:
                    case PartStatus.Ignore:
                        return 1;
                    case PartStatus.MappedWithIssues:
                        return 0.5;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// The names of the parts that the model holds beyond the diagram on this pipe position, one a
        /// line.
        /// </summary>
        public string ExtraPartsInfo
        {
            get
            {
                List<string> names;
                if (ClientApp.HostApp == null || !ClientApp.HostApp.DoesPipePartContainAdditionalParts(this, Index, out names) || names == null)
                    return string.Empty;
                return string.Join(Environment.NewLine, names);
            }
        }

        /// <summary>
        /// Forgets the host's status, so that the next read asks again.
        /// </summary>
        public void clearMappingStatus()
        {
            _MappingStatus = PartStatus.None;
        }

        /// <summary>
        /// Asks the host again and refreshes what the row shows.
        /// </summary>
        public void InvalidateView()
        {
            clearMappingStatus();
            RaisePropertyChanged("MappingStatus");
            RaisePropertyChanged("Progress");
        }

        private string GetProperty(string name)
        {
            if (PartRow.Properties.ContainsKey(name) && PartRow.Properties[name] != null)
                return PartRow.Properties[name].ToString();
            return string.Empty;
        }

        #region INotifyPropertyChanged Interface

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        private PartStatus _MappingStatus;
    }
}
