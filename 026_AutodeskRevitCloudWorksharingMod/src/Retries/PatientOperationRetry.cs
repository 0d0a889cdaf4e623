/*
 * Swaps a Retry object's algorithm for one scope: construction installs the patient algorithm and
 * keeps the previous one, and Dispose restores it.
 */
using System;
using Autodesk.Revit.CloudWorksharing.Shared;

namespace Autodesk.Revit.CloudWorksharing.ModelData.Retries
{
    public class PatientOperationRetry : System.IDisposable
    {
        public PatientOperationRetry(Retry retry, Autodesk.Revit.CloudWorksharing.Shared.IModelAccessRetryAlgorithm patientRetryAlgo)
        {
            // With a null retry nothing is stored and Dispose does nothing.
            if (retry == null) return;

            mRetryObj = retry;
            mOriginalRetryAlgo = retry.RetryAlgorithm;
            retry.RetryAlgorithm = patientRetryAlgo;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && mRetryObj != null)
            {
                // Nested scopes on one Retry each restore what they saw, so they must be disposed
                // in reverse order.
                mRetryObj.RetryAlgorithm = mOriginalRetryAlgo;
            }
        }

        private Retry mRetryObj;
        private Autodesk.Revit.CloudWorksharing.Shared.IModelAccessRetryAlgorithm mOriginalRetryAlgo;
    }
}
