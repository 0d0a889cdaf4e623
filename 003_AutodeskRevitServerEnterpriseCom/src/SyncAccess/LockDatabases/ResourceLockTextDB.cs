/*
 * Keeps a text file of ResourceLockRecord entries, one per line, keyed by UserName. openOrCreateDB
 * must run before any read or write; it opens one FileStream with a reader and, unless read-only,
 * a writer on that same stream. Reads, updates and deletes each load the whole file, change the
 * list in memory and rewrite the file through overwriteDB. Failures surface as
 * DataStorageSystemException naming the path, and Dispose closes the file through closeDB.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.SyncAccess.LockDatabases
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using ClientServer.DataContract.Model;

    using ClientServer.Helper.Exceptions;
    using ClientServer.Helper.Utils;

    using Autodesk.Social.Core.InversionOfControl;

    internal class ResourceLockTextDB : IDisposable
    {
        #region Class Member Variables
        private ISharedUtils sharedUtils;

        private FileStream mLockFileStream;
        private StreamReader mLockFileReader;
        private StreamWriter mLockFileWriter;

        private string mDbPath;
        #endregion

        #region Properties

        /// <summary>
        /// Resolves ISharedUtils from the Castle container on first access and caches it for later
        /// opens.
        /// </summary>
        public virtual ISharedUtils SharedUtils
        {
            get
            {
                if (sharedUtils == null)
                {
                    sharedUtils = CastleClassFactory.Instance.Resolve<ISharedUtils>();
                }
                return sharedUtils;
            }
        }

        #endregion


        #region Constructors
        /// <summary>
        /// Starts with nothing open, so closeDB is a no-op until openOrCreateDB succeeds.
        /// </summary>
        public ResourceLockTextDB()
        {
            mLockFileStream = null;
            mLockFileReader = null;
            mLockFileWriter = null;
            mDbPath = string.Empty;
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Code to dispose the managed resources.
                closeDB();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Closes any file already open, then opens the new path with retry. A read-only open gets
        /// no writer, so any later call that reaches overwriteDB throws DataStorageSystemException.
        /// </summary>
        public void openOrCreateDB(string dbPath, bool bReadOnly)
        {
            closeDB();
            mDbPath = dbPath;
            try
            {
                mLockFileStream = SharedUtils.openOrCreateFileWithRetry(dbPath, bReadOnly);
                mLockFileReader = new StreamReader(mLockFileStream);
                if (!bReadOnly) mLockFileWriter = new StreamWriter(mLockFileStream);
            }
            catch (Exception e)
            {
                throw new DataStorageSystemException(string.Format("Opening {0} failed.", mDbPath), e);
            }
        }

        public void closeDB()
        {
            try
            {
                // The nested finally blocks still release the reader and stream when flushing or
                // disposing the writer throws. The writer is flushed first so its buffered lines
                // reach the file.
                try
                {
                    if (mLockFileWriter != null)
                    {
                        mLockFileWriter.Flush();
                        mLockFileWriter.Dispose();
                        mLockFileWriter = null;
                    }
                }
                finally
                {
                    try
                    {
                        if (mLockFileReader != null)
                        {
                            mLockFileReader.Dispose();
                            mLockFileReader = null;
                        }
                    }
                    finally
                    {
                        if (mLockFileStream != null)
                        {
                            mLockFileStream.Close();
                            mLockFileStream.Dispose();
                            mLockFileStream = null;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // This catch runs before the outer finally clears mDbPath, so the message still
                // names the file being closed.
                throw new DataStorageSystemException(string.Format("Closing {0} failed.", mDbPath), e);
            }
            finally
            {
                mDbPath = string.Empty;
            }
        }

        public ICollection<ResourceLockRecord> readAllRecords()
        {
            try
            {
                List<ResourceLockRecord> allRecs = new List<ResourceLockRecord>();
                // Rewinding and discarding buffered data make each call reread the file from the
                // start, including lines just written through the writer.
                mLockFileReader.BaseStream.Seek(0, SeekOrigin.Begin);
                mLockFileReader.DiscardBufferedData();
                String line = mLockFileReader.ReadLine();
                // Reading stops at end of file or at the first empty line. Example: lines A,
                // empty, B yield only A.
                while (!String.IsNullOrEmpty(line))
                {
                    ResourceLockRecord lockRec = null;
                    lockRec = deserializeRecord(line);
                    // Lines that ResourceLockRecord.TryParse rejects are skipped rather than
                    // failing the read.
                    if (lockRec != null)
                    {
                        allRecs.Add(lockRec);
                    }
                    line = mLockFileReader.ReadLine();
                }

                return allRecs;
            }

            catch (Exception e)
            {
                throw new DataStorageSystemException(string.Format("Reading {0} failed.", mDbPath), e);
            }
        }

        public ResourceLockRecord readRecord(UserName userName)
        {
            ICollection<ResourceLockRecord> allRecs = readAllRecords();
            return findRecord(allRecs, userName);
        }

        /// <summary>
        /// Removes every record for rec.UserName, appends rec and rewrites the file. If there is no
        /// match, it appends only when addIfNotExist is true; otherwise it returns false without
        /// writing. Example: A1, B, A2 updated with A3 give B, A3.
        /// </summary>
        public bool updateRecord(ResourceLockRecord rec, bool addIfNotExist)
        {
            ICollection<ResourceLockRecord> allRecs = readAllRecords();
            if (findRecord(allRecs, rec.UserName) != null)
            {
                allRecs = removeRecord(allRecs, rec.UserName);
            }
            else if (!addIfNotExist)
            {
                return false;
            }
            allRecs.Add(rec);
            overwriteDB(allRecs);
            return true;
        }

        public bool deleteRecord(UserName userName)
        {
            ICollection<ResourceLockRecord> allRecs = readAllRecords();
            // Returns false without writing when nothing matches; otherwise every record for the
            // user goes, duplicates included.
            if (findRecord(allRecs, userName) == null)
            {
                return false;
            }
            ICollection<ResourceLockRecord> leftRecs = removeRecord(allRecs, userName);
            overwriteDB(leftRecs);
            return true;
        }

        private ResourceLockRecord findRecord(ICollection<ResourceLockRecord> recCol, UserName userName)
        {
            if (recCol != null)
            {
                foreach (ResourceLockRecord rec in recCol)
                {
                    if (rec.UserName.Equals(userName))
                    {
                        return rec;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a new list in the original order; a null input gives an empty list, never null.
        /// </summary>
        private ICollection<ResourceLockRecord> removeRecord(ICollection<ResourceLockRecord> recCol, UserName userName)
        {
            if (recCol != null)
            {
                List<ResourceLockRecord> newCol = new List<ResourceLockRecord>((recCol.Count));
                foreach (ResourceLockRecord rec in recCol)
                {
                    if (!rec.UserName.Equals(userName))
                    {
                        newCol.Add(rec);
                    }
                }
                return newCol;
            }
            return new List<ResourceLockRecord>();
        }

        private ResourceLockRecord deserializeRecord(String text)
        {
            ResourceLockRecord result;
            if (ResourceLockRecord.TryParse(text, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Writes each record's ToString on its own line. That text must parse back through
        /// TryParse and must not be empty, or the next read drops the record or stops at it.
        /// </summary>
        public void overwriteDB(ICollection<ResourceLockRecord> allRecs)
        {
            try
            {
                // Truncating first keeps a shorter list from leaving stale lines behind.
                mLockFileWriter.BaseStream.SetLength(0);
                foreach (ResourceLockRecord rec in allRecs)
                {
                    mLockFileWriter.WriteLine(rec.ToString());
                }
                mLockFileWriter.Flush();
            }
            catch (Exception e)
            {
                throw new DataStorageSystemException(string.Format("Writing {0} failed.", mDbPath), e);
            }
        }
        #endregion
    }
}
