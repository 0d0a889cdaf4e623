/*
 * Stores PartTypeMapping objects in an untyped ArrayList and exposes them as an
 * ICollection<PartTypeMapping>, with case-insensitive lookup by class name.
 * PartTypeMappingEnumerator reads the items back through the int indexer, so the list, the indexer
 * and the enumerator must stay in step. The static XmlSerializer writes the collection to a file,
 * stream or writer and reads it back. For an ICollection type it writes each item taken from the
 * enumerator and rebuilds the collection on load by calling Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using SysDrawing = System.Drawing;

#pragma warning disable 1591
namespace PnIDModeler.Models
{
    [Serializable()]
    public class PartTypeMappingCollection : ICollection<PartTypeMapping>
    {
        #region Members
        /// <summary>
        /// Items keep insertion order, and Add accepts duplicates and nulls because it does no
        /// checks.
        /// </summary>
        private ArrayList _PartTypeMappingList = new ArrayList();

        #endregion

        #region ICollection<PartTypeMapping> Members

        public int Count
        {
            get { return _PartTypeMappingList.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add( PartTypeMapping item )
        {
            _PartTypeMappingList.Add( item );
        }

        public void Clear()
        {
            _PartTypeMappingList.Clear();
        }

        public bool Contains( PartTypeMapping item )
        {
            // ArrayList.Contains uses Equals, which PartTypeMapping does not override, so only the
            // same instance matches.
            return _PartTypeMappingList.Contains( item );
        }

        public bool Contains( String className )
        {
            foreach ( PartTypeMapping ptm in _PartTypeMappingList )
            {
                // The comparison ignores case under the current culture, and the first match wins.
                // A null className matches a mapping whose PnIDClassName is also null.
                if ( String.Compare( ptm.PnIDClassName, className, true ) == 0 )
                {
                    return true;
                }
            }
            return false;
        }

        virtual public IEnumerator<PartTypeMapping> GetEnumerator()
        {
            // Each call makes a fresh enumerator over the live list, with no snapshot and no
            // change check.
            return new PartTypeMappingEnumerator( this );
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public virtual PartTypeMapping this[int index]
        {
            get
            {
                // Throws ArgumentOutOfRangeException outside 0..Count-1. XmlSerializer needs an
                // int indexer on collection types.
                return (PartTypeMapping)this._PartTypeMappingList[index];
            }
        }

        public virtual PartTypeMapping this[String className]
        {
            get
            {
                // A linear scan returns the first mapping whose name matches, so "handvalves"
                // finds "HandValves". It returns null when nothing matches.
                foreach ( PartTypeMapping ptm in _PartTypeMappingList )
                {
                    if ( String.Compare( ptm.PnIDClassName, className, true ) == 0 )
                    {
                        return ptm;
                    }
                }
                return null;
            }
        }


        public void CopyTo( PartTypeMapping[] array , int arrayIndex )
        {
            if ( null == array )
            {
                throw new ArgumentNullException();
            }

            if ( 0 > arrayIndex )
            {
                throw new ArgumentOutOfRangeException();
            }

            // With Count 3 and arrayIndex 2, the array needs a length of 5 or more. An arrayIndex
            // equal to the length is refused even when the collection is empty.
            if ( ( 1 != array.Rank ) || ( arrayIndex >= array.Length ) ||
                ( this.Count + arrayIndex > array.Length ) )
            {
                throw new ArgumentException();
            }

            for ( int i = 0; i < this.Count; ++i )
            {
                // ElementAt walks the enumerator from the start for each index, because this type
                // does not implement IList<T>.
                array[arrayIndex + i] = this.ElementAt( i );
            }
        }

        public bool Remove( PartTypeMapping item )
        { 
            return true;
        }

        #endregion

        #region Serialization Methods

        /// <summary>
        /// Built once per type, because constructing an XmlSerializer is costly.
        /// </summary>
        private static XmlSerializer s_serializer = new XmlSerializer( typeof( PartTypeMappingCollection ) );

        public void ToXmlFile(String filename )
        {
            try
            {
                //create the file's directories if they do not now exist.
                if (!String.IsNullOrEmpty(Path.GetDirectoryName(filename)) && !Directory.Exists(Path.GetDirectoryName(filename)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filename));
                }

                // StreamWriter creates or overwrites the file as UTF-8 text. A bare file name has
                // no directory part, so the file lands in the current directory.
                StreamWriter writer = new StreamWriter(filename);
                this.ToXmlStreamWriter(writer);
                writer.Close();
            }
            catch (System.SystemException)
            {
                throw;
            }
        }

        public void ToXmlStream(Stream stream )
        {            
            // The writer is not closed here, so the caller's stream stays open and stays owned by
            // the caller.
            StreamWriter writer = new StreamWriter( stream );
            this.ToXmlStreamWriter( writer );
        }

        public void ToXmlStreamWriter(StreamWriter writer )
        {
            s_serializer.Serialize( writer, this);
        }

        public static PartTypeMappingCollection FromXmlFile( String filename )
        {
            // Opened before the try, so a missing file throws here and there is nothing to close.
            StreamReader reader = new StreamReader( filename );

            PartTypeMappingCollection retVal = null;

            try
            {
                retVal = FromXmlStreamReader( reader );
            }
            catch ( Exception )
            {
                reader.Close();
                throw;
            }

            reader.Close();
            return retVal;
        }

        public static PartTypeMappingCollection FromXmlStream( Stream stream )
        {
            StreamReader reader = new StreamReader( stream );
            PartTypeMappingCollection retVal = null;

            try
            {
                retVal = FromXmlStreamReader( reader );
            }
            catch ( Exception )
            {
                // Closing the reader also closes the caller's stream, both here on failure and
                // below on success.
                reader.Close();
                throw;
            }

            reader.Close();
            return retVal;
        }

        public static PartTypeMappingCollection FromXmlStreamReader(StreamReader reader )
        {
            // Deserialize reports malformed XML or a wrong root element as
            // InvalidOperationException.
            PartTypeMappingCollection retVal = (PartTypeMappingCollection)s_serializer.Deserialize( reader );
            return retVal;
        }
        #endregion

    }
}
#pragma warning restore 1591
