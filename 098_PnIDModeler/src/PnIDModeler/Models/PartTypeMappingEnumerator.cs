/*
 * Walks a PartTypeMappingCollection by position, reading each item through the collection's int
 * indexer rather than copying the list. The position starts at -1, before the first item. MoveNext
 * advances it and Reset puts it back there.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 1591
namespace PnIDModeler.Models
{
    #region PartTypeMapping Enumerator
    public class PartTypeMappingEnumerator : IEnumerator<PartTypeMapping>
    {
        private PartTypeMappingCollection m_collection;
        private int m_pos;

        internal PartTypeMappingEnumerator( PartTypeMappingCollection coll )
        {
            m_collection = coll;
            m_pos = -1;
        }
        #region IEnumerator<PartTypeMapping> Members
        virtual public void Dispose()
        {
        }

        virtual public PartTypeMapping Current
        {
            get
            {
                // Count() resolves to the ICollection Count property. Reading Current before the
                // first MoveNext or after the end throws.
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
            // The position is incremented even past the end, so each extra call leaves it further
            // out and still returns false.
            m_pos++;
            if ( m_pos >= m_collection.Count() )
            {
                return false;
            }
            return true;
        }

        virtual public void Reset()
        {
            m_pos = -1;
        }

        #endregion
    }
    #endregion

}
#pragma warning restore 1591
