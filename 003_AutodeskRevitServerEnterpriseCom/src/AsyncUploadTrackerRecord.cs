/*
 * Describes one tracker entry and converts entries to and from the tracker's binary format. Each
 * entry is stored as separate BinaryFormatter objects: the file name, the record type, and the
 * exception, which is written only for Exception records. deserializeRecord reads these groups
 * back in the same order until the stream ends and rebuilds each record through the constructor.
 * Faults received over WCF are converted to local exception types before they are stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Logging;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Locks;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.System;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Utils;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Exceptions;
using Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
    public class AsyncUploadTrackerRecord
    {
        public string FileName { get; set; }
        public RecordTypes RecordType { get; set; }
        public Exception Exception { get; set; }

        /// <summary>
        /// The record type follows from the exception argument: null gives a File record and
        /// anything else gives an Exception record. A FaultException is replaced by a mapped
        /// exception that carries only the file name, so the fault's detail is not kept.
        /// </summary>
        public AsyncUploadTrackerRecord(Exception exception, string filename)
        {
            if (exception == null)
            {
                RecordType = RecordTypes.File;
            }
            else if (exception is FaultException)
            {
                RecordType = RecordTypes.Exception;
                Exception = getExceptionFromFaultException(exception as FaultException, filename);
            }
            else
            {
                RecordType = RecordTypes.Exception;
                Exception = exception;
            }
            FileName = filename;
        }

        public static void serializeRecord(FileStream stream, AsyncUploadTrackerRecord record)
        {
            // Seeks to the end first so every call appends. RemoveFileInfo depends on this when it
            // rewrites the file after truncating it to zero length.
            stream.Position = stream.Length;
            BinaryFormatter serializer = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.File));
            serializer.Serialize(stream, record.FileName);
            serializer.Serialize(stream, record.RecordType);
            // File records end after the type, so a reader must check the type before expecting a
            // third object.
            if (record.RecordType == RecordTypes.Exception)
            {
                serializer.Serialize(stream, record.Exception);
            }
        }

        public static List<AsyncUploadTrackerRecord> deserializeRecord(FileStream stream)
        {
            List<AsyncUploadTrackerRecord> records = new List<AsyncUploadTrackerRecord>();
            BinaryFormatter deserializer = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.File));

            // Each pass consumes one whole group of objects, so the stream must hold only complete
            // groups for every Deserialize call to find its data.
            while (stream.Position < stream.Length)
            {
                String filename = (String)deserializer.Deserialize(stream);
                RecordTypes recordType = (RecordTypes)deserializer.Deserialize(stream);
                Exception exception = null;
                if (recordType == RecordTypes.Exception)
                {
                    exception = (Exception)deserializer.Deserialize(stream);
                }
                // Building the record through the constructor derives its type again from whether
                // an exception was read. Stored exceptions have already been converted, so only a
                // stored FaultException would be mapped a second time.
                records.Add(new AsyncUploadTrackerRecord(exception, filename));
            }
            return records;
        }

        /// <summary>
        /// Checks the typed faults in order. Any other fault, including an untyped FaultException,
        /// becomes an AsynchronousFileUploadException.
        /// </summary>
        private Exception getExceptionFromFaultException(FaultException exception, String filename)
        {
            Exception getException = null;
            if (exception is FaultException<DataLockAbortedFault>)
            {
                getException = new DataStorageDataLockAbortedException(filename);
            }
            else if (exception is FaultException<PermissionLockAbortedFault>)
            {
                getException = new DataStoragePermissionLockAbortedException(filename);
            }
            else if (exception is FaultException<ModelFault>)
            {
                getException = new ModelException(filename);
            }
            else if (exception is FaultException<ModelAccessContentionFault>)
            {
                getException = new ModelAccessContentionException(filename);
            }
            else if (exception is FaultException<ModelDataAccessTokenExpiredFault>)
            {
                getException = new ModelDataAccessTokenExpiredException(filename);
            }
            else if (exception is FaultException<ModelHasNewVersionFault>)
            {
                getException = new ModelHasNewVersionException(filename);
            }
            else if (exception is FaultException<ModelAccessDeniedFault>)
            {
                getException = new ModelAccessDeniedException(filename);
            }
            else if (exception is FaultException<ServerLowDiskSpaceFault>)
            {
                getException = new ServerLowDiskSpaceException(filename);
            }
            else
            {
                getException = new AsynchronousFileUploadException(filename);
            }
            return getException;
        }
    }
}
