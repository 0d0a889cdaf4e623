/*
 * Presents the crank values of one crank type on one rebar bar type as editable, unit-formatted
 * text for a WPF dialog. The constructor reads the ratio, length, offset, angled length and
 * straight length from the bar type and formats them with the document's units. Each property
 * setter parses the new text and checks it is positive; for every value but Length it also checks
 * that the bar type can derive the crank from it. It then writes the value back to the bar type
 * and reformats the values that depend on it. The indexer runs the same checks to produce
 * validation messages, and IsAutoCalculation switches the bar type between computed and user-set
 * crank values.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace RebarSpliceUI.Dialog
{
	/// <summary>
	/// Binds to a dialog row and edits the bar type in place, so every write below changes the
	/// document and needs a transaction opened by the caller.
	/// </summary>
	public class CrankTypeData : Autodesk.Revit.WPFFramework.ViewModel, INotifyPropertyChanged, IDataErrorInfo
	{
		/// <summary>
		/// Taken from the bar type; its units are used for all formatting and parsing, so shown
		/// text and parsed values stay in the same units.
		/// </summary>
		private Document m_revitDocument;

		/// <summary>
		/// Display text for the five crank values. Each field can hold raw user text that does not
		/// parse until a valid manual edit, or a switch to auto calculation, overwrites it with
		/// text formatted from the bar type.
		/// </summary>
		private string m_strAngledLength;
		private string m_strStraightLength;
		private string m_strCrankOffset;
		private string m_strCrankLength;
		private string m_strCrankRatio;
		private double m_barNominalDiameter;
		/// <summary>
		/// Mirrors the bar type's auto-calculated flag for this crank type; while it is true, the
		/// value setters write nothing to the bar type.
		/// </summary>
		private bool m_isAutoCalculation;
		/// <summary>
		/// The bar type stores the crank values, and every getter and setter on it is keyed by
		/// CrankTypeId.
		/// </summary>
		private Autodesk.Revit.DB.Structure.RebarBarType m_barType;
        /// <summary>
        /// The crank type id must name an element in the bar type's document, because its Name is
        /// read here.
        /// </summary>
        public CrankTypeData(ElementId crankTypeId, Autodesk.Revit.DB.Structure.RebarBarType barType)
        {
            m_barType = barType;
            m_revitDocument = barType.Document;

            m_barNominalDiameter = barType.BarNominalDiameter;

            CrankTypeId = crankTypeId;
            var crankType = m_revitDocument.GetElement(crankTypeId);
            CrankTypeName = crankType.Name;
            m_isAutoCalculation = barType.GetAutoCalculatedCrank(crankTypeId);

            // The ratio is formatted as a plain number and the four lengths as reinforcement
            // lengths, which are the same specs the indexer and setters parse them back with.
            m_strCrankRatio = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
                m_revitDocument.GetUnits(),
                Autodesk.Revit.DB.SpecTypeId.Number,
                barType.GetCrankRatio(crankTypeId),
                true,
                true
                );

            m_strCrankLength = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
                m_revitDocument.GetUnits(),
                Autodesk.Revit.DB.SpecTypeId.ReinforcementLength,
                barType.GetCrankLength(crankTypeId),
                true,
                true
                );

            m_strCrankOffset = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
                m_revitDocument.GetUnits(),
                Autodesk.Revit.DB.SpecTypeId.ReinforcementLength,
                barType.GetCrankOffsetLength(crankTypeId),
                true,
                true
                );

            m_strAngledLength = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
                m_revitDocument.GetUnits(),
                Autodesk.Revit.DB.SpecTypeId.ReinforcementLength,
                barType.GetCrankAngledLength(crankTypeId),
                true,
                true
                );
            m_strStraightLength = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
                m_revitDocument.GetUnits(),
                Autodesk.Revit.DB.SpecTypeId.ReinforcementLength,
                barType.GetCrankStraightLength(crankTypeId),
                true,
                true
                );
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every caller passes the name explicitly, because one edit also raises notifications for
        /// the sibling properties it recomputed.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

		/// <summary>
		/// Errors for the object as a whole are always null; validation is reported per property
		/// through the indexer.
		/// </summary>
		public string Error { 
			get
			{ 
				return null; 
			} 
		}

		/// <summary>
		/// Validates the current text of the property named by columnName. It parses only that
		/// field and returns the parser's message if parsing fails. It returns a resource message
		/// if the value is zero, negative or almost zero, or, for every property but Length, if the
		/// bar type cannot compute the crank from it. Null means valid. For example, CrankRatio
		/// "-2" parses but fails the positivity check, while "abc" returns the parser's own text.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				string errorMessage = null;

				//fetch value from each named field
				string fieldValue = null;
				string errorText = "";

                // Only the variable that matches columnName is filled. The others stay 0, but they
                // are never tested, because each check below also compares columnName.
                bool validNumber = false;
                double crankRatio = 0;
                double angledLength = 0;
                double straightLength = 0;
                double crankOffset = 0;
                double crankLength = 0;

                if ("CrankRatio" == columnName)
                {
                    fieldValue = m_strCrankRatio;
                    validNumber = UnitFormatUtils.TryParse(m_revitDocument.GetUnits(), SpecTypeId.Number, fieldValue, out crankRatio, out errorText);
                }
                if ("AngledLength" == columnName)
                {
                    fieldValue = m_strAngledLength;
                    validNumber = UnitFormatUtils.TryParse(m_revitDocument.GetUnits(), SpecTypeId.ReinforcementLength, fieldValue, out angledLength, out errorText);
                }
                if ("StraightLength" == columnName)
                {
                    fieldValue = m_strStraightLength;
                    validNumber = UnitFormatUtils.TryParse(m_revitDocument.GetUnits(), SpecTypeId.ReinforcementLength, fieldValue, out straightLength, out errorText);
                }
                if ("CrankOffset" == columnName)
                {
                    fieldValue = m_strCrankOffset;
                    validNumber = UnitFormatUtils.TryParse(m_revitDocument.GetUnits(), SpecTypeId.ReinforcementLength, fieldValue, out crankOffset, out errorText);
                }
                if ("Length" == columnName)
                {
                    fieldValue = m_strCrankLength;
                    validNumber = UnitFormatUtils.TryParse(m_revitDocument.GetUnits(), SpecTypeId.ReinforcementLength, fieldValue, out crankLength, out errorText);
                }

                // A column name matching none of the five also ends here, since validNumber stays
                // false and errorText keeps its initial value.
                if (!validNumber)
                    return errorText;

                if ("CrankRatio" == columnName && MathComparisonUtils.IsLessThanOrAlmostEqual(crankRatio, 0))
                    return Properties.Resources.StringCrankType_CrankRatio1PositiveNumber;

                // Runs only after the positivity check has passed, so the bar type is asked about
                // positive ratios only.
                if ("CrankRatio" == columnName && !m_barType.CanCrankParametersBeComputedUsingCrankRatio(CrankTypeId, crankRatio))
                    return Properties.Resources.StringCrankType_CanCrankParametersBeComputedUsingCrankRatio;

                if ("AngledLength" == columnName && MathComparisonUtils.IsLessThanOrAlmostEqual(angledLength, 0))
                    return Properties.Resources.StringCrankType_AngledLengthPositiveNumber;

                if ("AngledLength" == columnName && !m_barType.CanCrankParametersBeComputedUsingCrankAngledLength(CrankTypeId, angledLength))
                    return Properties.Resources.StringCrankType_CanCrankParametersBeComputedUsingCrankAngledLength;

                if ("StraightLength" == columnName && MathComparisonUtils.IsLessThanOrAlmostEqual(straightLength, 0))
                    return Properties.Resources.StringCrankType_StraighLengthPositiveNumber;

                if ("StraightLength" == columnName && !m_barType.CanCrankParametersBeComputedUsingCrankStraightLength(CrankTypeId, straightLength))
                    return Properties.Resources.StringCrankType_CanCrankParametersBeComputedUsingCrankStraightLength;

                if ("CrankOffset" == columnName && MathComparisonUtils.IsLessThanOrAlmostEqual(crankOffset, 0))
                    return Properties.Resources.StringCrankType_CrankOffsetPositiveNumber;

                if ("CrankOffset" == columnName && !m_barType.CanCrankParametersBeComputedUsingCrankOffsetLength(CrankTypeId, crankOffset))
                    return Properties.Resources.StringCrankType_CanCrankParametersBeComputedUsingCrankOffsetLength;

                // Length gets only the positivity check; its setter likewise asks the bar type
                // nothing before writing.
                if ("Length" == columnName && MathComparisonUtils.IsLessThanOrAlmostEqual(crankLength, 0))
                    return Properties.Resources.StringCrankType_LengthPositiveNumber;

                return errorMessage;
			}
		}

		public ElementId CrankTypeId { get; set; }

		public string CrankTypeName { get; set; }

        /// <summary>
        /// Returns true only when both texts parse under the given spec and their values are almost
        /// equal, so "12" and "12.0" match, and any text that fails to parse counts as different.
        /// Setters use this to keep a reformatted entry without writing to the bar type or raising
        /// notifications.
        /// </summary>
        public bool doTextsRepresentSameValue(String strOldText, String strNewText, ForgeTypeId typeId)
        {
            double valueOld = 0.0;
            double valueNew = 0.0;
            String strError = "";

            bool validNumberOld = UnitFormatUtils.TryParse(m_revitDocument.GetUnits(), typeId, strOldText, out valueOld, out strError);
            bool validNumberNew = UnitFormatUtils.TryParse(m_revitDocument.GetUnits(), typeId, strNewText, out valueNew, out strError);

            if (!validNumberOld || !validNumberNew)
                return false;

			if(MathComparisonUtils.IsAlmostEqual(valueOld, valueNew))
				return true;

			return false;
        }

        public string CrankRatio
        {
            get { return m_strCrankRatio; }
            set
            {
                // Same value in a new spelling: keep the user's text but skip the write and the
                // notifications.
                if (doTextsRepresentSameValue(m_strCrankRatio, value, SpecTypeId.Number))
                {
                    m_strCrankRatio = value;
                    return;
                }

                // Stored before the auto check, so in auto mode the typed text is kept but is
                // neither written nor announced.
                m_strCrankRatio = value;
                if (!m_isAutoCalculation)
                {
                    double crankRatio = 0;
                    String errorText = "";
                    bool validNumber = UnitFormatUtils.TryParse(m_revitDocument.GetUnits(), SpecTypeId.Number, m_strCrankRatio, out crankRatio, out errorText);

                    // Text that fails to parse, is not positive, or that the bar type cannot use
                    // stays in the field without touching the bar type. The notifications below
                    // still fire, so views re-read it.
                    if (validNumber && MathComparisonUtils.IsGreaterThan(crankRatio, 0) && m_barType.CanCrankParametersBeComputedUsingCrankRatio(CrankTypeId, crankRatio))
                    {
                        // The ratio is written first because the three getters below return the
                        // values the bar type derives from it. Crank length is not reformatted
                        // here.
                        m_barType.SetCrankRatio(CrankTypeId, crankRatio);

                        m_strStraightLength = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
                       m_revitDocument.GetUnits(),
                       Autodesk.Revit.DB.SpecTypeId.ReinforcementLength,
                       m_barType.GetCrankStraightLength(CrankTypeId),
                       true,
                       true
                       );

                        m_strAngledLength = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
                       m_revitDocument.GetUnits(),
                       Autodesk.Revit.DB.SpecTypeId.ReinforcementLength,
                       m_barType.GetCrankAngledLength(CrankTypeId),
                       true,
                       true
                       );

                        m_strCrankOffset = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
                       m_revitDocument.GetUnits(),
                       Autodesk.Revit.DB.SpecTypeId.ReinforcementLength,
                       m_barType.GetCrankOffsetLength(CrankTypeId),
                       true,
                       true
                       );
                    }

                    NotifyPropertyChanged("CrankRatio");
                    NotifyPropertyChanged("StraightLength");
                    NotifyPropertyChanged("AngledLength");
                    NotifyPropertyChanged("CrankOffset");
                }
            }
        }

		/// <summary>
		/// Assigning the current value does nothing. Otherwise the flag is written to the bar type
		/// at once. Switching auto on reloads all five texts from the bar type, replacing any
		/// manual or invalid text; switching it off keeps the texts as they are. All six properties
		/// are announced either way.
		/// </summary>
		public bool IsAutoCalculation
		{
			get { return m_isAutoCalculation; }

			set
			{
				if (value == m_isAutoCalculation)
					return;

				m_isAutoCalculation = value;
				    m_barType.SetAutoCalculatedCrank(CrankTypeId, m_isAutoCalculation);

				if (m_isAutoCalculation)
				{
					m_strCrankRatio = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
						m_revitDocument.GetUnits(),
						Autodesk.Revit.DB.SpecTypeId.Number,
						m_barType.GetCrankRatio(CrankTypeId),
						true,
						true
						);

					m_strAngledLength = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
						m_revitDocument.GetUnits(),
						Autodesk.Revit.DB.SpecTypeId.ReinforcementLength,
							m_barType.GetCrankAngledLength(CrankTypeId),
						true,
						true
						);

					m_strStraightLength = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
						m_revitDocument.GetUnits(),
						Autodesk.Revit.DB.SpecTypeId.ReinforcementLength,
						m_barType.GetCrankStraightLength(CrankTypeId),
						true,
						true
						);

					m_strCrankOffset = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
						m_revitDocument.GetUnits(),
						Autodesk.Revit.DB.SpecTypeId.ReinforcementLength,
						m_barType.GetCrankOffsetLength(CrankTypeId),
						true,
						true
						);

					m_strCrankLength = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
						m_revitDocument.GetUnits(),
						Autodesk.Revit.DB.SpecTypeId.ReinforcementLength,
						m_barType.GetCrankLength(CrankTypeId),
						true,
						true
						);
				}

				NotifyPropertyChanged("IsAutoCalculation");
				NotifyPropertyChanged("CrankRatio");
				NotifyPropertyChanged("AngledLength");
				NotifyPropertyChanged("StraightLength");
				NotifyPropertyChanged("CrankOffset");
				NotifyPropertyChanged("Length");
			}
		}

		/// <summary>
		/// Same flow as CrankRatio: the text is always stored, and only a positive, computable
		/// value in manual mode is written as the angled length. That write reformats the ratio,
		/// straight length and offset.
		/// </summary>
		public string AngledLength
		{
			get { return m_strAngledLength; }

            set {
            if (doTextsRepresentSameValue(m_strAngledLength, value, SpecTypeId.ReinforcementLength))
            {
                m_strAngledLength = value;
                return;
            }

            m_strAngledLength = value;
            if (!m_isAutoCalculation)
            {
                double angledLength = 0;
                String errorText = "";
                bool validNumber = UnitFormatUtils.TryParse(m_revitDocument.GetUnits(), SpecTypeId.ReinforcementLength, m_strAngledLength, out angledLength, out errorText);

                if (validNumber && MathComparisonUtils.IsGreaterThan(angledLength, 0) && m_barType.CanCrankParametersBeComputedUsingCrankAngledLength(CrankTypeId, angledLength))
                {
                    // Write first so the ratio, straight length and offset read below reflect the
                    // new angled length.
                    m_barType.SetCrankAngledLength(CrankTypeId, angledLength);

                    m_strCrankRatio = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
                   m_revitDocument.GetUnits(),
                   Autodesk.Revit.DB.SpecTypeId.Number,
                   m_barType.GetCrankRatio(CrankTypeId),
                   true,
                   true
                   );

                    m_strStraightLength = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
                   m_revitDocument.GetUnits(),
                   Autodesk.Revit.DB.SpecTypeId.ReinforcementLength,
                   m_barType.GetCrankStraightLength(CrankTypeId),
                   true,
                   true
                   );

                    m_strCrankOffset = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
                   m_revitDocument.GetUnits(),
                   Autodesk.Revit.DB.SpecTypeId.ReinforcementLength,
                   m_barType.GetCrankOffsetLength(CrankTypeId),
                   true,
                   true
                   );
                }

                NotifyPropertyChanged("AngledLength");
                NotifyPropertyChanged("CrankRatio");
                NotifyPropertyChanged("StraightLength");
                NotifyPropertyChanged("CrankOffset");
            }
            }
		}

		/// <summary>
		/// Unlike CrankRatio and AngledLength, the text is stored only inside the manual branch, so
		/// in auto mode a changed value leaves the getter returning the old text and raises no
		/// notification.
		/// </summary>
		public string StraightLength
		{
			get { return m_strStraightLength; }

            set
            {
                if (doTextsRepresentSameValue(m_strStraightLength, value, SpecTypeId.ReinforcementLength))
                {
                    m_strStraightLength = value;
                    return;
                }
                if (!m_isAutoCalculation)
                {

                    m_strStraightLength = value;
                    double straightLength = 0;
                    String errorText = "";
                    bool validNumber = UnitFormatUtils.TryParse(m_revitDocument.GetUnits(), SpecTypeId.ReinforcementLength, m_strStraightLength, out straightLength, out errorText);

                    if (validNumber && MathComparisonUtils.IsGreaterThan(straightLength, 0) && m_barType.CanCrankParametersBeComputedUsingCrankStraightLength(CrankTypeId, straightLength))
                    {
                        // Write first so the ratio, angled length and offset read below come from
                        // the bar type after it has recomputed them from the straight length.
                        m_barType.SetCrankStraightLength(CrankTypeId, straightLength);

                        m_strCrankRatio = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
                       m_revitDocument.GetUnits(),
                       Autodesk.Revit.DB.SpecTypeId.Number,
                       m_barType.GetCrankRatio(CrankTypeId),
                       true,
                       true
                       );

                        m_strAngledLength = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
                       m_revitDocument.GetUnits(),
                       Autodesk.Revit.DB.SpecTypeId.ReinforcementLength,
                       m_barType.GetCrankAngledLength(CrankTypeId),
                       true,
                       true
                       );

                        m_strCrankOffset = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
                       m_revitDocument.GetUnits(),
                       Autodesk.Revit.DB.SpecTypeId.ReinforcementLength,
                       m_barType.GetCrankOffsetLength(CrankTypeId),
                       true,
                       true
                       );
                    }

                    NotifyPropertyChanged("StraightLength");
                    NotifyPropertyChanged("CrankRatio");
                    NotifyPropertyChanged("AngledLength");
                    NotifyPropertyChanged("CrankOffset");
                }
            }
		}

		/// <summary>
		/// Same pattern as StraightLength: in auto mode a changed text is not stored. In manual
		/// mode a valid offset is written and the ratio and both lengths are reformatted.
		/// </summary>
		public string CrankOffset
		{
			get { return m_strCrankOffset; }

            set
            {
                if (doTextsRepresentSameValue(m_strCrankOffset, value, SpecTypeId.ReinforcementLength))
                {
                    m_strCrankOffset = value;
                    return;
                }
                if (!m_isAutoCalculation)
                {
                    m_strCrankOffset = value;
                    double crankOffset = 0;
                    String errorText = "";
                    bool validNumber = UnitFormatUtils.TryParse(m_revitDocument.GetUnits(), SpecTypeId.ReinforcementLength, m_strCrankOffset, out crankOffset, out errorText);

                    if (validNumber && MathComparisonUtils.IsGreaterThan(crankOffset, 0) && m_barType.CanCrankParametersBeComputedUsingCrankOffsetLength(CrankTypeId, crankOffset))
                    {
                        // Write first so the three getters below return values derived from the
                        // new offset.
                        m_barType.SetCrankOffsetLength(CrankTypeId, crankOffset);

                        m_strCrankRatio = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
                       m_revitDocument.GetUnits(),
                       Autodesk.Revit.DB.SpecTypeId.Number,
                       m_barType.GetCrankRatio(CrankTypeId),
                       true,
                       true
                       );

                        m_strAngledLength = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
                       m_revitDocument.GetUnits(),
                       Autodesk.Revit.DB.SpecTypeId.ReinforcementLength,
                       m_barType.GetCrankAngledLength(CrankTypeId),
                       true,
                       true
                       );

                        m_strStraightLength = Autodesk.Revit.DB.Structure.ReinforcementUtils.FormatUnits(
                       m_revitDocument.GetUnits(),
                       Autodesk.Revit.DB.SpecTypeId.ReinforcementLength,
                       m_barType.GetCrankStraightLength(CrankTypeId),
                       true,
                       true
                       );
                    }

                    NotifyPropertyChanged("CrankOffset");
                    NotifyPropertyChanged("CrankRatio");
                    NotifyPropertyChanged("AngledLength");
                    NotifyPropertyChanged("StraightLength");
                }
            }
		}

		/// <summary>
		/// Stores any changed text and always announces Length, even in auto mode. Only a positive
		/// value typed in manual mode is written to the bar type, with no computability check and
		/// no refresh of the other four texts.
		/// </summary>
		public string Length
		{
			get { return m_strCrankLength; }

            set {
                if (doTextsRepresentSameValue(m_strCrankLength, value, SpecTypeId.ReinforcementLength))
                {
                    m_strCrankLength = value;
                    return;
                }
                m_strCrankLength = value;
                if (!m_isAutoCalculation)
                {
                    double crankLength = 0;
                    String errorText = "";
                    // Reads through the Length getter, which returns the text stored just above.
                    bool validNumber = UnitFormatUtils.TryParse(m_revitDocument.GetUnits(), SpecTypeId.ReinforcementLength, Length, out crankLength, out errorText);

                    if (validNumber && MathComparisonUtils.IsGreaterThan(crankLength, 0))
                    {
                        m_barType.SetCrankLength(CrankTypeId, crankLength);
                    }
                }

                NotifyPropertyChanged("Length");
            }
		}
	}
}
