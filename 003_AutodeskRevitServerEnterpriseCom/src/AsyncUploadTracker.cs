/*
 * Keeps a binary file that lists the files whose asynchronous upload is still pending, along with
 * any exceptions logged against them. AddFileInfo appends a file record when an upload starts, and
 * RemoveFileInfo rewrites the file without that record when the upload ends. LogException appends
 * an exception record, and the query methods read every record back through
 * AsyncUploadTrackerRecord. Each operation keeps its open stream in the shared mFileStream field
 * and releases it through CloseStreams in a finally block, so an instance holds the file open only
 * for the length of one call. Delete removes the whole file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading;
using Autodesk.Social.Core.InversionOfControl;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Logging;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.ServiceContract.Model;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Locks;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.System;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Utils;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Exceptions;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
    public class AsyncUploadTracker : IDisposable
    {
        /// <summary>
        /// The path handed to the constructor is used exactly as given; nothing in this class
        /// appends this suffix to it.
        /// </summary>
        public static string sTrackerFileNameSuffix = "AsyncTracker.dat";
        private string mTrackerFilePath;
        private FileStream mFileStream;
        private StreamReader mReader;
        private StreamWriter mWriter;
        private ISharedUtils sharedUtils;

        /// <summary>
        /// Only stores the path. No file is touched until an operation runs, and the file may not
        /// exist yet.
        /// </summary>
        public AsyncUploadTracker(string trackerFilePath)
        {
            mTrackerFilePath = trackerFilePath;
        }

        /// <summary>
        /// Resolved from the Castle container on first use and then cached in sharedUtils. The
        /// property is virtual, so a subclass can supply another implementation.
        /// </summary>
        public virtual ISharedUtils SharedUtils
        {
            get
            {
                if (null == sharedUtils)
                {
                    sharedUtils = CastleClassFactory.Instance.Resolve<ISharedUtils>();
                }
                return sharedUtils;
            }
        }

        private void CreateFileIfDoesNotExist()
        {
            // An empty file is created so that the open below succeeds on a first upload. Only
            // AddFileInfo calls this; the read paths treat a missing file as meaning no uploads.
            if (!File.Exists(mTrackerFilePath))
            {
                using (StreamWriter newFileWriter = new StreamWriter(mTrackerFilePath, false))
                {
                    newFileWriter.Close();
                }
            }
        }

        private List<AsyncUploadTrackerRecord> ReadAll()
        {
            // Reads from the stream's current position to its end, so it must run right after the
            // stream is opened.
            return AsyncUploadTrackerRecord.deserializeRecord(mFileStream);
        }

        // Explicitly save the file name as this file is added
        public void AddFileInfo(string fileName)
        {
            CreateFileIfDoesNotExist();
            try
            {
                mFileStream = SharedUtils.openFileWithRetry(mTrackerFilePath, false);
                if (null == mFileStream)
                {
                    throw new IOException("Unable to add entry to the tracker file for model: " + Path.GetDirectoryName(mTrackerFilePath) + " file: " + fileName);
                }
                // A null exception makes the constructor mark this as a File record.
                // serializeRecord seeks to the end first, so earlier entries stay intact.
                AsyncUploadTrackerRecord record = new AsyncUploadTrackerRecord(null, fileName);
                AsyncUploadTrackerRecord.serializeRecord(mFileStream, record);
            }
            catch (Exception e)
            {
                // The failure is logged and rethrown so the caller sees it; the finally block
                // still closes the stream.
                LogUtils.LogMessage(e);
                throw;
            }
            finally
            {
                CloseStreams();
            }
        }

        // Explicitly remove the file if file upload fails
        public void RemoveFileInfo(string fileName)
        {
            // Only general exceptions are retried, with a one-second pause, for at most 10
            // attempts. After the last failed attempt the method returns without throwing.
            int MAX_RETRY_COUNT = 10;
            int currentRetryCount = 0;

            try
            {
                while (currentRetryCount++ < MAX_RETRY_COUNT)
                {
                    try
                    {
                        mFileStream = SharedUtils.openFileWithRetry(mTrackerFilePath, false);
                        if (null == mFileStream)
                        {
                            throw new IOException("Unable to add entry to the tracker file for model: " + Path.GetDirectoryName(mTrackerFilePath) + " file: " + fileName);
                        }

                        List<AsyncUploadTrackerRecord> records = ReadAll();
                        int N = records.Count;
                        bool bFileRecordFound = false;
                        for (int i = 0; i < N; ++i)
                        {
                            // Only the first File record with this exact, case-sensitive name is
                            // removed. Exception records for the same file are kept.
                            if (records[i].RecordType == RecordTypes.File && records[i].FileName.Equals(fileName))
                            {
                                records.RemoveAt(i);
                                bFileRecordFound = true;
                                break;
                            }
                        }

                        // The InvalidDataException thrown here is caught just below and turned
                        // into a plain return, so a missing entry is logged once and is not
                        // retried.
                        if (!bFileRecordFound)
                        {
                            InvalidDataException ex = new InvalidDataException("No entry for: " + fileName + " in tracker file for model: " + mTrackerFilePath);
                            LogUtils.LogMessage(ex);
                            throw ex;
                        }

                        //Rewrite the file without the removed entry.
                        mWriter = new StreamWriter(mFileStream);
                        // Truncates the file to length zero. Because serializeRecord appends at
                        // the end, the remaining records are then written from the start of the
                        // empty file. For example, removing B from A, B, C leaves A followed by C.
                        mWriter.BaseStream.SetLength(0);
                        mWriter.Flush();

                        foreach (AsyncUploadTrackerRecord record in records)
                        {
                            AsyncUploadTrackerRecord.serializeRecord(mFileStream, record);
                        }

                        return;
                    }
                    catch (InvalidDataException)
                    {
                        return;
                    }
                    catch (FileNotFoundException)
                    {
                        // A tracker file that has vanished ends the removal without a retry.
                        LogUtils.LogMessage("Tracker file was not found while trying to remove entry for: " + fileName);
                        return;
                    }
                    catch (Exception e)
                    {
                        LogUtils.LogMessage("Unable to remove file info for: " + fileName);
                        LogUtils.LogMessage(e);
                        Thread.Sleep(1000);
                    }
                }
            }
            finally
            {
                CloseStreams();
            }
        }

        /// <summary>
        /// True only while a File record with this exact name remains; exception records on their
        /// own do not count.
        /// </summary>
        public bool IsUploadInProgress(string fileName)
        {
            if (!File.Exists(mTrackerFilePath))
            {
                return false;
            }
            List<AsyncUploadTrackerRecord> allRecords = GetAllAsyncUploadStatusRecords();

            if (allRecords == null)
            {
                return false;
            }
            foreach (AsyncUploadTrackerRecord existingEntry in allRecords)
            {
                if (existingEntry.RecordType == RecordTypes.File && existingEntry.FileName.Equals(fileName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every File record's name goes into inProgressFiles, each followed by a comma, e.g.
        /// "a.rvt,b.rvt,". The method returns false with an empty string when the file is missing,
        /// empty, or holds only exception records.
        /// </summary>
        public bool IsAnyUploadInProgress(out string inProgressFiles)
        {
            inProgressFiles = string.Empty;
            if (!File.Exists(mTrackerFilePath))
            {
                return false;
            }
            List<AsyncUploadTrackerRecord> allRecords = GetAllAsyncUploadStatusRecords();

            if(allRecords == null || allRecords.Count <= 0)
            {
                return false;
            }

            foreach (AsyncUploadTrackerRecord existingEntry in allRecords)
            {
                if (existingEntry.RecordType == RecordTypes.File)
                {
                    inProgressFiles += existingEntry?.FileName + ",";
                }
            }

            if (string.IsNullOrEmpty(inProgressFiles))
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Returns null rather than an empty list when the file is absent or disappears before it
        /// is opened, and the callers above treat null as nothing in progress. Any other read error
        /// is logged and rethrown.
        /// </summary>
        public List<AsyncUploadTrackerRecord> GetAllAsyncUploadStatusRecords()
        {
            if (!File.Exists(mTrackerFilePath))
            {
                return null;
            }

            try
            {
                mFileStream = SharedUtils.openFileWithRetry(mTrackerFilePath, true);
                return ReadAll();
            }
            catch (FileNotFoundException)
            {
                LogUtils.LogMessage("AsyncTracker file not found. Perhaps deleted during earlier queries");
                return null;
            }
            catch (Exception e)
            {
                LogUtils.LogMessage("ERROR during checking of async upload status in Commit Save: " + Path.GetFileName(mTrackerFilePath));
                LogUtils.LogMessage(e);
                throw;
            }
            finally
            {
                CloseStreams();
            }
        }

        /// <summary>
        /// A failure is logged and swallowed, so a tracker file that cannot be removed does not
        /// fail the caller.
        /// </summary>
        public void Delete()
        {
            try
            {
                SharedUtils.deleteFileWithRetry(mTrackerFilePath, 20, 200);
            }
            catch (Exception e)
            {
                LogUtils.LogMessage(e);
                LogUtils.LogMessage("Failed to delete tracker file: " + mTrackerFilePath);
            }
        }

        /// <summary>
        /// Appends an Exception record under the upload's file name without creating the file
        /// first. If the file is gone, the exception is only logged and dropped; other errors are
        /// rethrown.
        /// </summary>
        public void LogException(string filename, Exception exception)
        {
            try
            {
                mFileStream = SharedUtils.openFileWithRetry(mTrackerFilePath, false);
                AsyncUploadTrackerRecord.serializeRecord(mFileStream, new AsyncUploadTrackerRecord(exception, filename));
            }
            catch (FileNotFoundException)
            {
                LogUtils.LogMessage("Tracker file was not found while trying to log exception for: " + filename);
                return;
            }
            catch (Exception e)
            {
                LogUtils.LogMessage(e);
                throw;
            }
            finally
            {
                CloseStreams();
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Bool that is true if disposing, false if finalizing
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Protected implementation of Dispose pattern. For derived classes.
        protected virtual void Dispose(bool bDisposing)
        {
            // Only the shared streams are released here. The class has no finalizer, so a false
            // argument does nothing.
            if (bDisposing)
            {
                CloseStreams();
            }
        }

        #endregion

        /// <summary>
        /// The writer is flushed before the stream closes. Each field is set to null afterwards, so
        /// a second call, for example Dispose after an operation's finally block, does nothing.
        /// Errors while closing are logged and rethrown.
        /// </summary>
        public void CloseStreams()
        {
            try
            {
                if (mWriter != null)
                {
                    mWriter.Flush();
                    mWriter.Dispose();
                    mWriter = null;
                }
                if (mReader != null)
                {
                    mReader.Dispose();
                    mReader = null;
                }
                if (mFileStream != null)
                {
                    mFileStream.Close();
                    mFileStream.Dispose();
                    mFileStream = null;
                }
            }
            catch (Exception e)
            {
                LogUtils.LogMessage("Error manipulating asynchronous upload tracker file: " + mTrackerFilePath);
                LogUtils.LogMessage(e);
                throw;
            }
        }
    }
}
