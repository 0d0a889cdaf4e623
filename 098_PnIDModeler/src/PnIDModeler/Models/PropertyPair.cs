/*
 * Pairs one PnID property name with the Revit property name it maps to. Both are plain string
 * properties that XmlSerializer writes out as elements.
 */
using System;

#pragma warning disable 1591
namespace PnIDModeler.Models
{
    [Serializable()]
    public class PropertyPair
    {
        #region Members

        private String _PnIDProperty;
        private String _RevitProperty;

        #endregion

        #region Constructors

        /// <summary>
        /// Used by XmlSerializer when reading, and leaves both names null.
        /// </summary>
        public PropertyPair()
        {            
        }

        /// <summary>
        /// Stores the fields directly with no checks, so null or empty names are kept as given.
        /// </summary>
        public PropertyPair(String pnidProperty, String revitProperty )
        {
            _PnIDProperty = pnidProperty;
            _RevitProperty = revitProperty;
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

        public String RevitProperty
        {
            get
            {
                return _RevitProperty;
            }
            set
            {
                _RevitProperty = value;
            }
        }
        #endregion      
    }//end class
}
#pragma warning restore 1591
