/*
 * Names one PnID property and holds the entries that translate its values into Revit text.
 * TranslationTableCollection finds a table by that property name.
 */
using System;

#pragma warning disable 1591
namespace PnIDModeler.Models
{
    [Serializable()]
    public class TranslationTable
    {        
        #region Members
        private String _PnIDProperty;

        /// <summary>
        /// Null until assigned, because the default constructor creates no entry collection.
        /// Callers must set it before adding entries.
        /// </summary>
        private TranslationTableEntryCollection _TranslationTableEntries;

        #endregion

        #region Constructors
        /// <summary>
        /// Public and parameterless so XmlSerializer can create tables when loading.
        /// </summary>
        public TranslationTable()
        {            
        }
        #endregion

        #region Public Properties
        public String PnIDProperty
        {
            get
            {
                return _PnIDProperty;
            }
            set
            {
                _PnIDProperty = value;
            }
        }

        public TranslationTableEntryCollection TranslationTableEntries
        {
            get
            {
                return _TranslationTableEntries;
            }
            set
            {
                _TranslationTableEntries = value;
            }
        }
        #endregion      
    }//end class
}
#pragma warning restore 1591
