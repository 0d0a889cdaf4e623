/*
 * Splits XML trace output across a rotating set of numbered files built from one base path. For a
 * base "logs/trace.svclog" these are "logs/trace.0.svclog", "logs/trace.1.svclog" and so on. Every
 * trace override calls checkQuota before writing. checkQuota opens a new file when none is open
 * yet or the current one has reached the size limit, moves the listener's Writer onto it, and
 * deletes the oldest files beyond the count limit. Both limits come from the listener's
 * configuration attributes the first time they are read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Logging;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
    public class DataStorageMultipleXmlWritersTraceListener : XmlWriterTraceListener
    {
        /// <summary>
        /// The constructor fills these three fields from the base path, and they are later
        /// recombined as name.N.ext.
        /// </summary>
        private string mDirectoryPath = string.Empty;
        private string mFileNameWithoutExt = string.Empty;
        private string mFileExtention = string.Empty;
        /// <summary>
        /// -1 means the limit has not been resolved yet; the property getters fill it in on first
        /// use.
        /// </summary>
        private int mMaxFileCount = -1;
        private int mMaxFileSize = -1;
        /// <summary>
        /// Stays null until the first rotation scans the directory; it then holds numbered file
        /// paths with the lowest number first.
        /// </summary>
        private Queue<string> mExistingNumberedFilePathQueue;
        /// <summary>
        /// -1 means no numbered file exists yet, so the first new file gets number 0.
        /// </summary>
        private int mExistingGreatestFileNum = -1;
        private FileStream mCurrentFileStream;

        private const string sFileCountQuotaAttribute = "maxFileCount";
        private const string sFileSizeQuotaAttribute = "maxFileSizeInKB";
        private const string sDefaultLogFileName = "defaultLogFile";
        private const string sDefaultLogFileExtention = ".svclog";
        private const int sDefaultMaxFileCount = 4;
        /// <summary>
        /// 256 MB expressed in bytes, because MaxFileSize is compared with stream length in bytes.
        /// </summary>
        private const int sDefaultMaxFileSize = 256 * 1024 * 1024;

        /// <summary>
        /// The base listener starts on an in-memory stream, and no file is created until the first
        /// trace call swaps the writer over.
        /// </summary>
        public DataStorageMultipleXmlWritersTraceListener(string filePath)
            : base(new MemoryStream())
        {
            mDirectoryPath = Path.GetDirectoryName(filePath);
            mFileNameWithoutExt = Path.GetFileNameWithoutExtension(filePath);
            mFileExtention = Path.GetExtension(filePath);
        }


        /// <summary>
        /// An empty directory part puts the files in the working directory, and the new Guid keeps
        /// each instance's file set apart.
        /// </summary>
        public DataStorageMultipleXmlWritersTraceListener()
            : this(String.Format(sDefaultLogFileName + ".{0}" + sDefaultLogFileExtention, Guid.NewGuid()))
        {
        }

        /// <summary>
        /// Appends the two quota names to the base list, so configuration can set them without
        /// being rejected as unknown attributes.
        /// </summary>
        protected override string[] GetSupportedAttributes()
        {
            string[] ownAttributes = base.GetSupportedAttributes();
            int count = ((ownAttributes != null) ? ownAttributes.Length : 0) + 2;
            string[] supportedAttributes = new string[count];
            if (ownAttributes != null)
            {
                Array.Copy(ownAttributes, supportedAttributes, ownAttributes.Length);
            }
            supportedAttributes[count - 2] = sFileCountQuotaAttribute;
            supportedAttributes[count - 1] = sFileSizeQuotaAttribute;

            return supportedAttributes;
        }

        /// <summary>
        /// Each override checks the quota before delegating, so a rotation happens between entries
        /// and never inside one.
        /// </summary>
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            checkQuota();
            base.TraceData(eventCache, source, eventType, id, data);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
        {
            checkQuota();
            base.TraceEvent(eventCache, source, eventType, id);
        }
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data)
        {
            checkQuota();
            base.TraceData(eventCache, source, eventType, id, data);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            checkQuota();
            base.TraceEvent(eventCache, source, eventType, id, format, args);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            checkQuota();
            base.TraceEvent(eventCache, source, eventType, id, message);
        }

        public override void TraceTransfer(TraceEventCache eventCache, string source, int id, string message, Guid relatedActivityId)
        {
            checkQuota();
            base.TraceTransfer(eventCache, source, id, message, relatedActivityId);
        }

        /// <summary>
        /// The check runs only before a write, so the entry that pushes a file past the limit stays
        /// in that file.
        /// </summary>
        private void checkQuota()
        {
            if (mCurrentFileStream == null
                || mCurrentFileStream.Length >= MaxFileSize)
            {
                createNewFileStream();
            }
        }

        private void createNewFileStream()
        {
            if (mExistingNumberedFilePathQueue == null)
            {
                retrieveExistingNumberedFilePaths();
            }

            //increment the number in the new file
            // if the number reach the int limit, put it back to 0
            int newFileNum = 0;
            // Wraps to 0 once the number reaches int.MaxValue instead of overflowing.
            if (mExistingGreatestFileNum < int.MaxValue)
            {
                newFileNum = mExistingGreatestFileNum + 1;
            }

            string newFilePath = compileNumberedFilePath(newFileNum);

            FileStream oldFileStream = mCurrentFileStream;
            // FileMode.Create truncates any existing file with the same name.
            mCurrentFileStream = new FileStream(newFilePath, FileMode.Create);
            mExistingNumberedFilePathQueue.Enqueue(newFilePath);
            mExistingGreatestFileNum = newFileNum;

            //replace TraceListener.Writer with StreamWriter referring to new file stream
            TextWriter oldWriter = Writer;
            // The new writer keeps the old encoding, and the old writer is closed only after the
            // swap, so Writer is never left closed.
            Writer = new StreamWriter(mCurrentFileStream, oldWriter.Encoding);
            oldWriter.Close();

            // close the old file stream after new file stream is ready to receive any trace
            if (oldFileStream != null)
            {
                oldFileStream.Close();
            }

            // remove old files if there are older files to be removed
            while ((mExistingNumberedFilePathQueue.Count > MaxFileCount)
                || ((newFileNum==0)&&(mExistingNumberedFilePathQueue.Count>1)) )
            {
                // The queue holds the lowest numbers first, so the oldest files go first. With the
                // default count of 4, creating a fifth file deletes one file. After a wrap to 0,
                // everything except the new file is removed. A failed delete is ignored, but its
                // path is still dequeued and no longer tracked.
                try
                {
                    File.Delete(mExistingNumberedFilePathQueue.Dequeue());
                } 
                catch (Exception) {
                    // Don't care
                }
            }
        }

        /// <summary>
        /// Runs once per listener, on the first rotation.
        /// </summary>
        private void retrieveExistingNumberedFilePaths()
        {
            SortedDictionary<int, string> sortedFilePathDictionary = new SortedDictionary<int, string>();
            mExistingGreatestFileNum = -1;
            // An empty directory part means the current directory.
            DirectoryInfo directoryInfo = new DirectoryInfo(String.IsNullOrEmpty(mDirectoryPath) ? "." : mDirectoryPath);
            FileInfo[] fileInfoArray = directoryInfo.GetFiles(String.Format("{0}.*{1}", mFileNameWithoutExt, mFileExtention), SearchOption.TopDirectoryOnly);
            foreach (FileInfo fileInfo in fileInfoArray)
            {
                int fileNum = -1;
                try
                {
                    // For "trace.12.svclog" this takes "12.svclog" and then "12". A name like
                    // "trace.old.svclog" fails to parse, keeps -1 and is skipped.
                    string numberPortion = fileInfo.Name.Substring(mFileNameWithoutExt.Length + 1).Split('.')[0];
                    fileNum = int.Parse(numberPortion);
                }
                catch (Exception) { }

                if (fileNum >= 0)
                {
                    if (mExistingGreatestFileNum < fileNum)
                    {
                        mExistingGreatestFileNum = fileNum;
                    }

                    sortedFilePathDictionary.Add(fileNum, fileInfo.FullName);
                }
            }

            // SortedDictionary enumerates keys in ascending order, so the queue comes out lowest
            // number first.
            mExistingNumberedFilePathQueue = new Queue<string>(sortedFilePathDictionary.Values);
        }

        /// <summary>
        /// When the directory is empty, Path.Combine returns just the file name.
        /// </summary>
        private string compileNumberedFilePath(int fileNum)
        {
            return Path.Combine(
                    mDirectoryPath,
                    String.Format("{0}.{1}{2}", mFileNameWithoutExt, fileNum, mFileExtention));
        }

        /// <summary>
        /// Resolved lazily from the configuration attribute. A missing, unparsable, zero or
        /// negative value falls back to the default, and the positive result is cached.
        /// </summary>
        private int MaxFileCount
        {
            get
            {
                if (mMaxFileCount <= 0)
                {
                    try
                    {
                        string maxFileCountStr = Attributes[sFileCountQuotaAttribute];
                        if (maxFileCountStr != null)
                        {
                            mMaxFileCount = int.Parse(maxFileCountStr);
                        }

                    }
                    catch (Exception) { }
                    if (mMaxFileCount <= 0)
                    {
                        mMaxFileCount = sDefaultMaxFileCount;
                    }
                }
                return mMaxFileCount;
            }
        }

        private int MaxFileSize
        {
            get
            {
                if (mMaxFileSize <= 0)
                {
                    try
                    {
                        string maxFileSizeStr = Attributes[sFileSizeQuotaAttribute];
                        if (maxFileSizeStr != null)
                        {
                            // Converts the configured KB to bytes, so 1024 becomes 1048576.
                            mMaxFileSize = int.Parse(maxFileSizeStr) * 1024;
                        }

                    }
                    catch (Exception) { }
                    if (mMaxFileSize <= 0)
                    {
                        mMaxFileSize = sDefaultMaxFileSize;
                    }
                }
                return mMaxFileSize;
            }
        }

    }
}
