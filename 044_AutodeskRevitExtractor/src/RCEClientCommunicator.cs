/*
 * A single shared communicator takes a job's convertor and options through OnNewJob, and Run then
 * builds a worker from those options and wires its events to the convertor and the logs. On
 * success the convertor gets a completion message and Run returns OK. On an AggregateException,
 * the first inner exception is mapped to a code, logged, sent to the convertor and returned.
 * OnNewJob must come before Run, which reads the fields it sets.
 */
using System;
using System.Linq;
using Autodesk.ExtractorUtility;
using Autodesk.ExtractorUtility.Log;
using log4net;

namespace Autodesk.RevitExtractor
{
    /// <summary>
    /// Runs a job on the extractor clients (which open the model in the host's core engine) and hands what they
    /// report to the job's convertor.
    /// </summary>
    public class RCEClientCommunicator
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(RCEClientCommunicator));
        private Convertor m_convertor;
        private ConvertionOptions m_options;

        /// <summary>
        /// The private constructor keeps this the only instance, so every job uses its fields.
        /// </summary>
        public static RCEClientCommunicator Instance { get; } = new RCEClientCommunicator();

        private RCEClientCommunicator()
        {
        }

        /// <summary>
        /// A later call replaces the previous job's convertor and options.
        /// </summary>
        public void OnNewJob(Convertor convertor, ConvertionOptions options)
        {
            m_convertor = convertor;
            m_options = options;
        }

        /// <summary>
        /// Runs the job; the first client's failure gives the result.
        /// </summary>
        public ErrorCodes Run()
        {
            var worker = new IPCWorker(m_options);
            worker.OnPartStatusChanged += msg => m_convertor.Send(msg);
            worker.OnPartComplete += (path, fileProps) => m_convertor.Send(MessageFactory.PartComplete(path, fileProps));
            // Progress goes only to the translation log, not to the convertor.
            worker.OnProgressReported += message => TranslationWorkerLogger.WriteLog(message);
            worker.OnExceptionReported += message => Log.Error(message);
            try
            {
                // Only an AggregateException is caught; any other exception leaves Run unreported.
                worker.Run();
                m_convertor.Send(MessageFactory.Completed());
                return ErrorCodes.OK;
            }
            catch (AggregateException exception)
            {
                // Only the first inner exception decides the code, even when several clients
                // failed.
                var failure = exception.InnerExceptions.First();
                var errorCode = ErrorCodeOf(failure);
                Log.Error(exception.Message, failure);
                m_convertor.Send(MessageFactory.ErrorWithStackTraceHashCode(failure, errorCode));
                return errorCode;
            }
        }

        /// <summary>
        /// For example, a MissingSeedRVTFileException gives MissingSeedRVTFileError, a
        /// ConversionException keeps the code it carries, and any unlisted type gives
        /// InternalError.
        /// </summary>
        private static ErrorCodes ErrorCodeOf(Exception exception)
        {
            switch (exception)
            {
                case ConversionException conversion:
                    return conversion.ErrorCode;
                case InvalidArgumentException _:
                    return ErrorCodes.InvalidArgument;
                case MissingRevitCoreEngineException _:
                    return ErrorCodes.MissingRevitCoreEngineError;
                case MissingSeedRVTFileException _:
                    return ErrorCodes.MissingSeedRVTFileError;
                case RequiredServiceNotAvailableException _:
                    return ErrorCodes.RequiredServiceNotAvailable;
                default:
                    return ErrorCodes.InternalError;
            }
        }
    }
}
