/*
 * Checks two text inputs as lengths in the Revit document's units, reporting errors through
 * IDataErrorInfo so a bound control can show them. The indexer does all the checking: it returns a
 * message when the named property's text fails to parse or parses below zero, and Error always
 * returns null.
 */
using ReinforcementUtilities;
using System.ComponentModel;
using System.Windows.Controls;
using Autodesk.Revit.DB;

namespace BendingDetailsUI.Dialog
{
    public class OffsetValidationClass : IDataErrorInfo
    {
        /// <summary>
        /// Supplies the unit settings used to parse both inputs.
        /// </summary>
        private Document doc;

        public string OffsetDimColumnName { get; set; }
        public string OffsetAngularColumnName { get; set; }

        public OffsetValidationClass(Document document, string offsetDim, string offsetAngular)
        {
            doc = document;
            OffsetDimColumnName = offsetDim;
            OffsetAngularColumnName = offsetAngular;
        }

        public string Error
        {
            get { return null; }
        }
        /// <summary>
        /// Property names other than the two input properties return null, meaning no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string errorMesg = null;
                double offsetDim=0, offsetAngular=0;

                if (columnName == nameof(OffsetDimColumnName))
                {
                    // Any message from parsing is kept unless the parsed value is negative, which
                    // replaces it with the resource message.
                    UnitFormatUtils.TryParse(doc.GetUnits(), SpecTypeId.Length, OffsetDimColumnName, out offsetDim, out errorMesg);
                    if (offsetDim.isStrictlyLessThan(0.00))
                    {
                        errorMesg = Properties.Resources.string_positive_offset_message;
                    }
                   
                }
                if (columnName == nameof(OffsetAngularColumnName))
                {
                    // The angular input is parsed as a length, the same as the dimension input.
                    UnitFormatUtils.TryParse(doc.GetUnits(), SpecTypeId.Length, OffsetAngularColumnName, out offsetAngular, out errorMesg);
                    if (offsetAngular.isStrictlyLessThan(0.00))
                    {
                        errorMesg = Properties.Resources.string_positive_offset_message;
                    }
                }

                return errorMesg;
            }

        }
    }
}
