/*
 * Holds TranslationTableEntry objects in insertion order in an ArrayList and exposes them as an
 * ICollection<TranslationTableEntry>. Entries can be reached only by position, because there is no
 * lookup by value. TranslationTableEntryEnumerator reads through the int indexer, and
 * XmlSerializer rebuilds the list through Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Media;
using System.Xml.Serialization;
using SysDrawing = System.Drawing;
#pragma warning disable 1591
namespace PnIDModeler.Models
{
    [Serializable()]
    public class TranslationTableEntryCollection : ICollection<TranslationTableEntry>
    {
        #region Members
        private ArrayList _TranslationTableEntryList = new ArrayList();
        #endregion

        #region ICollection<TranslationTableEntry> Members

        public int Count
        {
            get { return _TranslationTableEntryList.Count; }
        }

        public bool IsReadOnly
        {
            get { return false;  }
        }

        public void Add( TranslationTableEntry item )
        {
            // There is no duplicate or null check, so an entry with the same PnIDEntry as an
            // earlier one is appended after it.
            _TranslationTableEntryList.Add( item );
        }

        public void Clear()
        {
            _TranslationTableEntryList.Clear();
        }

        public bool Contains( TranslationTableEntry item )
        {
            // Matches by reference, because TranslationTableEntry does not override Equals.
            return _TranslationTableEntryList.Contains( item );
        }

        virtual public IEnumerator<TranslationTableEntry> GetEnumerator()
        {
            return new TranslationTableEntryEnumerator( this );
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void CopyTo( TranslationTableEntry[] array , int arrayIndex )
        {
            if( null == array )
            {
                throw new ArgumentNullException();
            }

            if( 0 > arrayIndex )
            {
                throw new ArgumentOutOfRangeException();
            }

            // For 7 entries at arrayIndex 0, the array needs a length of 7 or more. arrayIndex
            // must also be below the length.
            if( ( 1 != array.Rank ) || ( arrayIndex >= array.Length ) ||
                ( this.Count + arrayIndex > array.Length ) )
            {
                throw new ArgumentException();
            }

            for( int i = 0; i < this.Count; ++i )
            {
                // ElementAt restarts enumeration from the first entry for each index.
                array[arrayIndex + i] = this.ElementAt( i );
            }
        }

        public bool Remove( TranslationTableEntry item )
        {
            return true;
        }

        #endregion

        public virtual TranslationTableEntry this[int index]
        {
            get
            {
                // Out-of-range indexes throw ArgumentOutOfRangeException.
                return (TranslationTableEntry)this._TranslationTableEntryList[index];
            }
        }
            


    }//end class
}
#pragma warning restore 1591
