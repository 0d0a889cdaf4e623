/*
 * Runs a delegate through a Retry object paired, via PatientOperationRetry, with the caller's
 * retry algorithm, and returns the results as a list.
 */
using Autodesk.Revit.CloudWorksharing.Shared;
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.CloudWorksharing.ModelData.Retries
{
    public class ModelAccessRetrier : IModelAccessRetrier
    {
        public List<object> Retry(IModelAccessRetryAlgorithm retryAlgo, MulticastDelegate methodToRetry, params object[] methodArgs)
        {
            Retry retry = new Retry(new GeneralRetryAlgo(1), false);

            // poRetry lives only for the worker call and is disposed once it returns or throws.
            using (PatientOperationRetry poRetry = new PatientOperationRetry(retry, retryAlgo))
            {
                return retry.WorkerMethodForRetrying(methodToRetry, methodArgs);
            }
        }
    }
}
