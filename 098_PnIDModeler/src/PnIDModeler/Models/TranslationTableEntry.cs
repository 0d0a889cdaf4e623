/*
 * Pairs one PnID value with the Revit value it translates to, such as "GateValve" and "Gate Valve"
 * in the default mapping, stored as two strings.
 */
using System;

#pragma warning disable 1591
namespace PnIDModeler.Models
{
    [Serializable()]
    public class TranslationTableEntry
    {
        #region Members

        private String _PnIDEntry;
        private String _RevitEntry;

        #endregion

        #region Constructors
        /// <summary>
        /// Parameterless so XmlSerializer can build entries while loading.
        /// </summary>
        public TranslationTableEntry()
        {
        }
        public TranslationTableEntry(String pnidEntry, String revitEntry )
        {
            // Goes through the property setters, which only store the values, so nulls are kept.
            PnIDEntry = pnidEntry;
            RevitEntry = revitEntry;
        }

        #endregion

        #region Public Properties
        public String PnIDEntry
        {
            get
            {
                return _PnIDEntry;
            }
            set
            {
                _PnIDEntry = value;
            }
        }
        public String RevitEntry
        {
            get
            {
                return _RevitEntry;
            }
            set
            {
                _RevitEntry = value;
            }
        }
        #endregion      
    }//end class
}
#pragma warning restore 1591
