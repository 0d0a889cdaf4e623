/*
 * Walks a TranslationTableCollection by index, fetching each table through its int indexer on
 * demand rather than from a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 1591
namespace PnIDModeler.Models
{
    #region TranslationTable Enumerator
    public class TranslationTableEnumerator : IEnumerator<TranslationTable>
    {
        private TranslationTableCollection m_collection;
        private int m_pos;

        internal TranslationTableEnumerator( TranslationTableCollection coll )
        {
            m_collection = coll;
            // Starts before the first table. foreach calls MoveNext before it reads Current.
            m_pos = -1;
        }
        #region IEnumerator<TranslationTable> Members
        /// <summary>
        /// Nothing to release, because the enumerator holds only a reference and an index.
        /// </summary>
        virtual public void Dispose()
        {
        }

        virtual public TranslationTable Current
        {
            get
            {
                // Throws InvalidOperationException before the first MoveNext, after the end, or
                // when the collection has shrunk below the current position.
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
            m_pos = -1;
        }

        #endregion
    }
    #endregion  
}
#pragma warning restore 1591
