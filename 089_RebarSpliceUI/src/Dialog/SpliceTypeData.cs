/*
 * One row of the splice grid: the lap and stagger lengths of one splice type for one bar type,
 * held as text in the document's units together with their auto-calculation flags. Turning lap
 * auto on recomputes the lap as lap multiplier times the bar's nominal diameter. While stagger
 * auto is on, stagger is recomputed as stagger multiplier times the parsed lap, both when that
 * flag is set and on each lap change. The IDataErrorInfo indexer reports unreadable or negative
 * lengths to WPF binding validation. The constructor's order matters, because the setters read the
 * document, the diameter and the multipliers.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.WPFFramework;

namespace RebarSpliceUI.Dialog
{
    public class SpliceTypeData : ViewModel, IDataErrorInfo, INotifyPropertyChanged
    {
        public ElementId SpliceTypeId { get; set; }

        public string SpliceTypeName { get; set; }

        public double LapMultiplier { get; set; }

        /// <summary>
        /// Lap length as text in document units; the grid edits it and the validation indexer
        /// parses it.
        /// </summary>
        private string m_strLapLength;
        public string LapLength 
        {
            get
            {
                return m_strLapLength;
            }
            set
            {
                m_strLapLength = value;
                // While stagger is automatic, each new lap recomputes it; for example, a 600 mm
                // lap with a stagger multiplier of 1.3 gives 780 mm. Change notices are raised
                // only on this path, and unparsable lap text leaves stagger unchanged.
                if (m_staggerAutoCalculation)
                {
                    // stagger length is the lap length times the stagger multiplier
                    double dVal = 0.0;
                    string error = "";
                    bool parseResult = UnitFormatUtils.TryParse(m_revitDocument.GetUnits(), SpecTypeId.ReinforcementLength, LapLength, out dVal, out error);
                    if (parseResult)
                    {
                        StaggerLength = ReinforcementUtils.FormatUnits(m_revitDocument.GetUnits(), SpecTypeId.ReinforcementLength,
                            StaggerMultiplier * dVal, true, true);
                        // notify property for both besause staggerLength depends on lap length
                        NotifyPropertyChanged("LapLength");
                        NotifyPropertyChanged("StaggerLength");
                    }
                }
            }
        }

        private bool m_lapAutoCalculation;
        public bool LapIsAutoCalculation
        {
            get
            {
                return m_lapAutoCalculation;
            }
            set
            {
                m_lapAutoCalculation = value;
                // Switching auto on sets the lap to multiplier times nominal diameter, for example
                // 40 × 16 mm = 640 mm. Going through the LapLength setter also refreshes stagger
                // when that is automatic. Switching auto off keeps the current text.
                if (m_lapAutoCalculation)
                {
                    LapLength = ReinforcementUtils.FormatUnits(m_revitDocument.GetUnits(), SpecTypeId.ReinforcementLength,
                                        LapMultiplier * m_barNominalDiameter, true, true);
                }
                NotifyPropertyChanged("LapIsAutoCalculation");

                // be sure to update lap and stagger values
                NotifyPropertyChanged("LapLength");
            }
        }

		public double StaggerMultiplier { get; set; }

		/// <summary>
		/// Raises no notice of its own; the setters that change it announce the change.
		/// </summary>
		public string StaggerLength { get; set; }

        private bool m_staggerAutoCalculation;
        public bool StaggerIsAutoCalculation
        {
            get
            {
                return m_staggerAutoCalculation;
            }
            set
            {
                m_staggerAutoCalculation = value;
                // Stagger is derived from the current lap text, so that text must parse; otherwise
                // stagger keeps its old text.
                if (m_staggerAutoCalculation)
                {
                    // stagger length is the lap length times the stagger multiplier
                    double dVal = 0.0;
                    string error = "";
                    bool parseResult = UnitFormatUtils.TryParse(m_revitDocument.GetUnits(), SpecTypeId.ReinforcementLength, LapLength, out dVal, out error);
                    if (parseResult)
                    {
                        StaggerLength = ReinforcementUtils.FormatUnits(m_revitDocument.GetUnits(), SpecTypeId.ReinforcementLength,
                            StaggerMultiplier * dVal, true, true);
                    }
                }
                NotifyPropertyChanged("StaggerIsAutoCalculation");
                // be sure to update values
                NotifyPropertyChanged("StaggerLength");
            }
        }

        /// <summary>
        /// Taken from the bar type in the constructor; every setter and the indexer use this
        /// document's units, so it must be set before any property is assigned.
        /// </summary>
        Document m_revitDocument = null;
        double m_barNominalDiameter = 0.0;

        public SpliceTypeData(ElementId spliceTypeId, RebarBarType barType)
        {
            m_revitDocument = barType.Document;
            m_barNominalDiameter = barType.BarNominalDiameter;

            SpliceTypeId = spliceTypeId;
            Element spliceTypeElem = m_revitDocument.GetElement(spliceTypeId);
            SpliceTypeName = spliceTypeElem.Name;
            // LapMultiplier is still 0 here, so an auto lap is first formatted as zero and then
            // replaced on the next line by the bar type's stored lap length. Stagger is not
            // automatic yet, so nothing else changes.
            LapIsAutoCalculation = barType.GetAutoCalculatedLapLength(spliceTypeId);
            LapLength = ReinforcementUtils.FormatUnits(m_revitDocument.GetUnits(), SpecTypeId.ReinforcementLength,
                                    barType.GetLapLength(spliceTypeId), true, true);
            LapMultiplier = 1.0;
            Parameter lapMultiplierParam = spliceTypeElem.get_Parameter(BuiltInParameter.REBAR_SPLICE_LENGTH_MULT);
            // The multiplier stays 1.0 when the splice type has no lap multiplier parameter.
            if (lapMultiplierParam != null)
            {
                LapMultiplier = lapMultiplierParam.AsDouble();
            }

			// The stagger multiplier is likewise still 0 here, and the next line replaces the
			// computed value with the bar type's stored stagger length.
			StaggerIsAutoCalculation = barType.GetAutoCalculatedStaggerLength(spliceTypeId);
			StaggerLength = ReinforcementUtils.FormatUnits(m_revitDocument.GetUnits(), SpecTypeId.ReinforcementLength,
									barType.GetStaggerLength(spliceTypeId), true, true);
			StaggerMultiplier = 1.0;
            Parameter staggerLengthMultiplierParam = spliceTypeElem.get_Parameter(BuiltInParameter.REBAR_SPLICE_STAGGER_MULT);
            if (staggerLengthMultiplierParam != null)
            {
                StaggerMultiplier = staggerLengthMultiplierParam.AsDouble();
            }
        }

        public string Error
        {
            // There is no object-level error; only per-column errors are reported.
            get { return null; }
        }

        /// <summary>
        /// Any column other than LapLength is checked against StaggerLength. It returns the
        /// parser's message for unreadable text, a resource message for a negative length, and null
        /// otherwise, so zero passes.
        /// </summary>
        public string this[string columnName]
        {
            get 
            {
                string error = null;

                bool bIsLap = (columnName == "LapLength");

                double dVal = 0.0;
                string warning = "";
                bool parseResult = UnitFormatUtils.TryParse(m_revitDocument.GetUnits(), SpecTypeId.ReinforcementLength, (bIsLap? LapLength : StaggerLength), out dVal, out warning);
                if (!parseResult)
                {
                    return warning;
                }

                if (MathComparisonUtils.IsLessThan(dVal, 0.0))
                {
                    return bIsLap ? Properties.Resources.StringSpliceType_LapZeroOrPositiveNumber :
                        Properties.Resources.StringSpliceType_StaggerZeroOrPositiveNumber;
                }

                return error;
            }
        }

        // event handler and INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            // The event is raised only when a handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
