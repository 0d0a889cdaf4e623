/*
 * Steps through a PropertyPairCollection by index and reads the live collection on every access.
 * Items added during enumeration therefore show up, and nothing detects the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 1591
namespace PnIDModeler.Models
{
    #region PropertyPair Enumerator
    public class PropertyPairEnumerator : IEnumerator<PropertyPair>
    {
        private PropertyPairCollection m_collection;
        private int m_pos;

        internal PropertyPairEnumerator( PropertyPairCollection coll )
        {
            m_collection = coll;
            // -1 means before the first item, so MoveNext must run once before Current is valid.
            m_pos = -1;
        }

        #region IEnumerator<PropertyPair> Members
        virtual public void Dispose()
        {
        }

        virtual public PropertyPair Current
        {
            get
            {
                // Count() uses the collection's Count property here, because the type implements
                // ICollection<T>.
                if ( 0 > m_pos || m_pos >= m_collection.Count() )
                {
                    throw new InvalidOperationException();
                }
                return m_collection[m_pos];
            }
        }

        object System.Collections.IEnumerator.Current
        {
            get { return this.Current; }
        }

        virtual public bool MoveNext()
        {
            m_pos++;
            if ( m_pos >= m_collection.Count() )
            {
                return false;
            }
            return true;
        }

        virtual public void Reset()
        {
            // Moves back to before the first item, so the next MoveNext lands on index 0.
            m_pos = -1;
        }

        #endregion
    }
    #endregion
}
#pragma warning restore 1591
