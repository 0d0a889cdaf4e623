/*
 * Keeps PropertyPair items in insertion order in an ArrayList and exposes them as an
 * ICollection<PropertyPair> for PartTypeMapping. Lookup by PnID property name ignores case.
 * Enumeration runs through PropertyPairEnumerator, which reads items back through the int indexer.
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
    public class PropertyPairCollection : ICollection<PropertyPair>
    {
        #region Members
        private ArrayList _PropertyPairList = new ArrayList();
        #endregion

        #region ICollection<PropertyPair> Members

        public int Count
        {
            get { return _PropertyPairList.Count; }
        }

        public bool IsReadOnly
        {
            get { return false;  }
        }

        public void Add( PropertyPair item )
        {
            _PropertyPairList.Add( item );
        }

        public void Clear()
        {
            _PropertyPairList.Clear();
        }

        public bool Contains( PropertyPair item )
        {
            // Matches by reference, because PropertyPair does not override Equals.
            return _PropertyPairList.Contains( item );
        }

        public bool Contains(String pnidProperty )
        {
            foreach( PropertyPair pair in _PropertyPairList )
            {
                // The first pair whose PnIDProperty matches the argument, ignoring case, wins, so
                // "size" matches "Size".
                if( String.Compare( pair.PnIDProperty, pnidProperty, true ) == 0 )
                {
                    return true;
                }
            }
            return false;
        }

        virtual public IEnumerator<PropertyPair> GetEnumerator()
        {
            return new PropertyPairEnumerator( this );
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void CopyTo( PropertyPair[] array , int arrayIndex )
        {
            if( null == array )
            {
                throw new ArgumentNullException();
            }

            if( 0 > arrayIndex )
            {
                throw new ArgumentOutOfRangeException();
            }

            // The array needs Count slots starting at arrayIndex: 2 pairs at arrayIndex 1 need a
            // length of at least 3.
            if( ( 1 != array.Rank ) || ( arrayIndex >= array.Length ) ||
                ( this.Count + arrayIndex > array.Length ) )
            {
                throw new ArgumentException();
            }

            for( int i = 0; i < this.Count; ++i )
            {
                // ElementAt re-enumerates from the first pair for every index, because this type
                // is not an IList<T>.
                array[arrayIndex + i] = this.ElementAt( i );
            }
        }

        public bool Remove( PropertyPair item )
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Out-of-range indexes throw ArgumentOutOfRangeException. The enumerator and XmlSerializer
        /// both rely on this indexer.
        /// </summary>
        public virtual PropertyPair this[int index]
        {
            get
            {
                return (PropertyPair)this._PropertyPairList[index];
            }
        }

    }//end class
}
#pragma warning restore 1591
