/*
 * Enumerates a TranslationTableEntryCollection by keeping an index into it and fetching each entry
 * through the collection's int indexer. No copy is made, so changes made during iteration are
 * seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 1591
namespace PnIDModeler.Models
{
    #region Table Entry Enumerator
    public class TranslationTableEntryEnumerator : IEnumerator<TranslationTableEntry>
    {
        private TranslationTableEntryCollection m_collection;
        private int m_pos;

        internal TranslationTableEntryEnumerator( TranslationTableEntryCollection coll )
        {
            m_collection = coll;
            // -1 places the cursor before the first entry, and Current throws until MoveNext has
            // run.
            m_pos = -1;
        }
        #region IEnumerator<TranslationTableEntry> Members
        virtual public void Dispose()
        {
        }

        virtual public TranslationTableEntry Current
        {
            get
            {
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
            // The position is incremented before the check, so on an empty collection the first
            // call moves to 0 and returns false.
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
