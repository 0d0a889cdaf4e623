/*
 * Holds TranslationTable objects in insertion order in an ArrayList and exposes them as an
 * ICollection<TranslationTable>. A table can be fetched by position or by PnID property name,
 * matched ignoring case. Enumeration goes through TranslationTableEnumerator, which uses the int
 * indexer.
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
    public class TranslationTableCollection : ICollection<TranslationTable>
    {
        #region Members
        private ArrayList _TranslationTableList = new ArrayList();
        #endregion

        #region ICollection<TranslationTable> Members

        public int Count
        {
            get { return _TranslationTableList.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add( TranslationTable item )
        {
            _TranslationTableList.Add( item );
        }

        public void Clear()
        {
            _TranslationTableList.Clear();
        }

        public bool Contains( TranslationTable item )
        {
            // Matches by reference, because TranslationTable does not override Equals.
            return _TranslationTableList.Contains( item );
        }

        public bool Contains( String pnidProperty )
        {
            foreach ( TranslationTable table in _TranslationTableList )
            {
                // The comparison ignores case under the current culture. A null argument matches
                // only a table whose PnIDProperty is null.
                if ( String.Compare( table.PnIDProperty, pnidProperty, true ) == 0 )
                {
                    return true;
                }
            }
            return false;
        }

        virtual public IEnumerator<TranslationTable> GetEnumerator()
        {
            return new TranslationTableEnumerator( this );
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void CopyTo( TranslationTable[] array , int arrayIndex )
        {
            if ( null == array )
            {
                throw new ArgumentNullException();
            }

            if ( 0 > arrayIndex )
            {
                throw new ArgumentOutOfRangeException();
            }

            // With 2 tables and arrayIndex 3, the array must hold at least 5. An arrayIndex at or
            // past the end throws even for an empty collection.
            if ( ( 1 != array.Rank ) || ( arrayIndex >= array.Length ) ||
                ( this.Count + arrayIndex > array.Length ) )
            {
                throw new ArgumentException();
            }

            for ( int i = 0; i < this.Count; ++i )
            {
                // ElementAt walks from the first table on every call, because this type is not an
                // IList<T>.
                array[arrayIndex + i] = this.ElementAt( i );
            }
        }

        public bool Remove( TranslationTable item )
        {
            return true;
        }

        #endregion

        public virtual TranslationTable this[int index]
        {
            get
            {
                // Throws ArgumentOutOfRangeException outside 0..Count-1.
                return (TranslationTable)this._TranslationTableList[index];
            }
        }

        public virtual TranslationTable this[String pnidProperty]
        {
            get
            {
                // Returns the first table whose name matches, so a later table with the same name,
                // ignoring case, is never found here. Returns null when nothing matches.
                foreach ( TranslationTable tt in _TranslationTableList )
                {
                    if ( String.Compare( tt.PnIDProperty, pnidProperty, true ) == 0 )
                    {
                        return tt;
                    }
                }
                return null;
            }
        }
            


    }//end class
}
#pragma warning restore 1591
