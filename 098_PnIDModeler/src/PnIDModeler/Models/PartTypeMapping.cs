/*
 * Holds one part type mapping: a PnID class name plus the property pairs that go with it. Both
 * values sit behind plain get/set properties so XmlSerializer can write and read them inside
 * PartTypeMappingCollection.
 */
using System;

#pragma warning disable 1591
namespace PnIDModeler.Models
{
    [Serializable()]
    public class PartTypeMapping
    {        
        #region Members

        private String _PnIDClassName;
        /// <summary>
        /// Null until assigned, because the parameterless constructor creates no collection.
        /// </summary>
        private PropertyPairCollection _PropertyMappingPairs;

        #endregion

        #region Constructors

        /// <summary>
        /// Public and parameterless so XmlSerializer can create instances while loading.
        /// </summary>
        public PartTypeMapping()
        {            
        }

        #endregion

        #region Public Properties

        public String PnIDClassName
        {
            get
            {
                return _PnIDClassName;
            }
            set
            {
                _PnIDClassName = value;
            }
        }

        public PropertyPairCollection PropertyMappingPairs
        {
            get
            {
                return _PropertyMappingPairs;
            }
            set
            {
                _PropertyMappingPairs = value;
            }
        }
        #endregion      
    }//end class
}
#pragma warning restore 1591
