/*
 * Runs a delegate through DynamicInvoke and repeats it while the wrapped exception counts as a
 * general service fault or a communication failure, sleeping before later attempts. Each attempt
 * is logged with timestamps, labelled by the REST request type or by the method name and the
 * operation ID from a session token. Model-missing faults, quota errors and other non-retryable
 * exceptions are rethrown at once. When attempts run out, the first retryable exception is thrown.
 * The proxy cache is cleared after every failed attempt.
 */
using Autodesk.Http;
using Autodesk.Revit.CloudWorksharing.ModelData.ModelService;
using ManagedServices;
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace Autodesk.Revit.CloudWorksharing.ModelData.Retries
{
    public class GeneralRetryAlgo : Autodesk.Revit.CloudWorksharing.Shared.IModelAccessRetryAlgorithm
    {
        /// <summary>
        /// Highest value retryNum may reach, and attempts run for retryNum 0 through it. So 1 gives
        /// two attempts, 5 gives six, and 0 still gives one.
        /// </summary>
        private uint m_nRetryCount = 1;

        public GeneralRetryAlgo(uint nRetryCount)
        {
            m_nRetryCount = nRetryCount;
        }

        public virtual object retryMethod(System.MulticastDelegate del, ref object[] argList)
        {
            // Checked once, before any attempt; when server operations are disallowed nothing is
            // invoked.
            if (!DataStorageServices.RevitDBService.serverBasedOperationIsAllowed())
            {
                throw new DataStorageClient.Exceptions.ServerCommandSkippedException();
            }

            object isRetried = null;
            int retryNum = 0;
            // Holds only the first retryable inner exception, which is what gets thrown when
            // attempts are exhausted.
            Exception lastException = null; 
            while (retriesLeft(retryNum))
            {
                if (shouldDelayRetry(retryNum))
                {
                    // Attempts 0 to 2 run back to back; after that the wait grows by 2 seconds:
                    // retryNum 3 waits 2000 ms, 4 waits 4000 ms, 5 waits 6000 ms.
                    Thread.Sleep((retryNum - 2) * 2000);
                }

                try
                {
                    // A RestClientContext argument makes its request's runtime type name the log
                    // label in place of the delegate's method name.
                    RestClientContext restClientContext = GetRestClientContext(argList);
                    if (restClientContext != null)
                    {
                        string requestMethod = restClientContext.RequestContext.Request.GetType().ToString();
                        DateTime calling = DateTime.Now;
                        DataStorageClientUtils.LogMessage(String.Format("Time: {0}:{1:d3} Calling: {2})", calling.ToString("M/d/yyyy HH:mm:ss"), calling.Millisecond, requestMethod));
                        // DynamicInvoke wraps an exception from the target in
                        // TargetInvocationException, which is why the catch classifies
                        // InnerException.
                        isRetried = del.DynamicInvoke(argList);
                        DateTime returned = DateTime.Now;
                        DataStorageClientUtils.LogMessage(String.Format("Time: {0}:{1:d3} Returned from: {2}", returned.ToString("M/d/yyyy HH:mm:ss"), returned.Millisecond, requestMethod));
                    }
                    else
                    {
                        var correlationId = GetCorrelationId(argList);
                        DateTime calling = DateTime.Now;

                        DataStorageClientUtils.LogMessage(String.Format("Time: {0}:{1:d3} Calling: {2} (Correlation ID = {3})", calling.ToString("M/d/yyyy HH:mm:ss"), calling.Millisecond, del.Method.Name, correlationId));
                        isRetried = del.DynamicInvoke(argList);
                        DateTime returned = DateTime.Now;
                        DataStorageClientUtils.LogMessage(String.Format("Time: {0}:{1:d3} Returned from: {2}", returned.ToString("M/d/yyyy HH:mm:ss"), returned.Millisecond, del.Method.Name));
                    }
                    break;
                }
                catch (Exception exception)
                {
                    // Runs on every failure, whether the exception is then retried or rethrown.
                    Autodesk.Revit.RS.Common.ClientServer.Proxy.ProxyProvider.Instance.ClearProxyCache();
                    Exception innerException = exception.InnerException;
                    // case 0: no inner exception
                    if (innerException == null)
                    {
                        // With no inner exception there is nothing to classify, so the caught
                        // exception is logged and rethrown as is.
                        DataStorageClientUtils.LogMessage("Model Service communication failed with no inner exception");
                        DataStorageClientUtils.LogMessage(exception);
                        throw;
                    }

                    if (retriesLeft(retryNum))
                    {
                        // case 1: retry if possible
                        if (ShouldRetry(innerException))
                        {
                            // A QuotaExceededException nested one level deeper ends the loop even
                            // though its wrapper counts as retryable.
                            if (innerException.InnerException != null && innerException.InnerException is QuotaExceededException)
                            {
                                DataStorageClientUtils.LogMessage(innerException.InnerException);
                                throw innerException.InnerException;
                            }
                            else if (lastException == null)
                            {
                                lastException = innerException;
                            }
                        }
                        // case 2: rethrow
                        else
                        {
                            // Model-missing faults are logged and other non-retryable exceptions
                            // go to the journal; both are thrown unwrapped, without another
                            // attempt.
                            if (innerException is FaultException<Autodesk.Revit.RS.Common.ClientServer.DataContract.Model.ModelMissingFault> ||
                            innerException is DataStorageClient.Exceptions.ServerModelMissingException)
                            {
                                DataStorageClientUtils.LogMessage(innerException);
                                throw innerException;
                            }

                            DataStorageExceptionHanlder.outputExceptionMessageToJournal(innerException);
                            throw innerException;
                        }
                    }
                    DataStorageClientUtils.LogMessage("Retry Count: " + (retryNum).ToString() + " . Caught exception: ");
                    DataStorageExceptionHanlder.outputExceptionMessageToJournal(exception.InnerException);
                    // Example with a count of 1: attempt 0 fails and retryNum becomes 1, which is
                    // <= 1, so the loop runs again. Attempt 1 then fails, retryNum becomes 2, and
                    // the first failure is thrown.
                    if (!retriesLeft(++retryNum))
                    {
                        throw lastException;
                    }
                }
            }
            return isRetried;
        }

        private bool retriesLeft(int retryNum)
        {
            return retryNum <= m_nRetryCount;
        }

        private bool shouldDelayRetry(int retryNum)
        {
            return retryNum > 2;
        }

        private bool ShouldRetry(Exception ex)
        {
            return DataStorageExceptionHandlerUtility.IsGeneralServiceFault(ex) ||
                    DataStorageExceptionHandlerUtility.IsServiceCommunicationException(ex);
        }

        /// <summary>
        /// Returns the OperationGUID of the first ServiceSessionToken in args, or an empty string
        /// when args is null or holds none.
        /// </summary>
        private string GetCorrelationId(params object[] args)
        {
            string operationGUID = string.Empty;

            if (args != null)
            {
                foreach (object obj in args)
                {
                    if (obj is Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken.ServiceSessionToken)
                    {
                        var sessionToken = obj as Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken.ServiceSessionToken;
                        operationGUID = sessionToken.OperationGUID;
                        break;
                    }
                }
            }

            return operationGUID;
        }

        /// <summary>
        /// Returns the first RestClientContext in argList, or null when argList is null or holds
        /// none.
        /// </summary>
        private RestClientContext GetRestClientContext(object[] argList)
        {
            RestClientContext restClientContext = null;

            if (argList != null)
            {
                foreach (object obj in argList)
                {
                    // Cloud model: RestClientContext
                    if (obj is RestClientContext)
                    {
                        restClientContext = (RestClientContext)obj;
                        break;
                    }
                }
            }

            return restClientContext;
        }
    }
}
