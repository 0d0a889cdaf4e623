/*
 * Runs a service call as a patient model access. retryMethod stamps a new operation ID on the
 * session token and passes this object to PatientModelAccessService. doAccess performs one access
 * through a base retry algorithm or a chained inner patient algorithm and records the value or
 * exception. IsDone and Succeeded judge that record through two virtual hooks, which reject
 * nothing here, so subclasses decide what means try again.
 */
using ManagedServices;
using System;
using Autodesk.Revit.CloudWorksharing.ModelData.ModelService;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;
using System.ServiceModel;
using DataStorageClient.Exceptions;
using DataStorageServices;

namespace Autodesk.Revit.CloudWorksharing.ModelData.Retries
{
    public abstract class PatientOperationRetryAlgo : Autodesk.Revit.CloudWorksharing.Shared.IModelAccessRetryAlgorithm, IAccessSurrogate
    {
        public PatientOperationRetryAlgo(ServiceModelSessionToken sessionToken, string accessDescription) :
            this(sessionToken, accessDescription, null, null)
        {
        }

        public PatientOperationRetryAlgo(ServiceModelSessionToken sessionToken, string accessDescription, Autodesk.Revit.CloudWorksharing.Shared.IModelAccessRetryAlgorithm baseRetryAlgo,
                                ICentralLockedCallBackWrapper centralLockedCallBackWrapper)
        {
            mInnerAccessSurrogate = null;
            mBaseRetryAlgo = baseRetryAlgo;
            SessionToken = sessionToken;
            AccessDescription = accessDescription;
            mCentralLockedCallBackWrapper = centralLockedCallBackWrapper;
        }

        /// <summary>
        /// Chains onto another patient algorithm: doAccess delegates to it, and IsDone and
        /// Succeeded also require its state.
        /// </summary>
        public PatientOperationRetryAlgo(PatientOperationRetryAlgo innerPatientOperationRetryAlgo)
        {
            mInnerAccessSurrogate = innerPatientOperationRetryAlgo;
            mBaseRetryAlgo = null;
            SessionToken = innerPatientOperationRetryAlgo.SessionToken;
            AccessDescription = innerPatientOperationRetryAlgo.AccessDescription;
        }

        /// <summary>
        /// Hooks for subclasses: true marks a failure, or a returned value, as not final, keeping
        /// IsDone false.
        /// </summary>
        virtual protected bool shouldRetryForException(Exception e)
        {
            return false;
        }

        virtual protected bool shouldRetryForReturnedValue(object oReturn)
        {
            return false;
        }

        public ServiceModelSessionToken SessionToken { get; set; }
        public string AccessDescription { get; set; }

        private void setMethodAndArguments(MulticastDelegate delMethod, ref object[] argList)
        {
            mDelegateMethod = delMethod;
            mArguments = argList;
        }

        /// <summary>
        /// A recorded contention fault becomes a ModelAccessContentionRetryDismissedFault carrying
        /// its message; any other recorded exception is rethrown as is.
        /// </summary>
        private object getReturnedValue()
        {
            if (mLastException != null)
            {
                if (mLastException is FaultException<Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess.ModelAccessContentionFault>)
                {
                    throw new FaultException<ModelAccessContentionRetryDismissedFault>(new ModelAccessContentionRetryDismissedFault(), new FaultReason(mLastException.Message));
                }
                throw mLastException;
            }
            return mReturnedValue;
        }

        public virtual object retryMethod(MulticastDelegate del, ref object[] argList)
        {
            if (!DataStorageServices.RevitDBService.serverBasedOperationIsAllowed())
            {
                throw new DataStorageClient.Exceptions.ServerCommandSkippedException();
            }

            setMethodAndArguments(del, ref argList);

            ServiceSessionToken dataServiceSessionToken = SessionToken;
            if (dataServiceSessionToken == null)
                throw new System.NotSupportedException("SessionToken should not be empty, is it possible used by PAC?");

            // A new GUID per call; GeneralRetryAlgo logs it when this token object is among the
            // call's arguments.
            dataServiceSessionToken.OperationGUID = System.Guid.NewGuid().ToString();

            DataStorageClientUtils.LogServiceSessionToken("PatientOperationRetryAlgo.retryMethod", dataServiceSessionToken);
            mIsCancelled = false;
            DataStorageServices.PatientModelAccessService.invokePatientModelAccess(this, SessionToken, AccessDescription, mCentralLockedCallBackWrapper);

            if (mIsCancelled && IsDone)
            {
                DataStorageClientUtils.LogMessage("Unexpected situation when canceling patient operation");
            }

            // Reflects the state left by the last doAccess.
            return getReturnedValue();
        }

        public void doAccess()
        {
            mIsReturned = false;
            mReturnedValue = null;
            mLastException = null;

            try
            {
                if (mInnerAccessSurrogate != null)
                {
                    PatientOperationRetryAlgo innerPatientOperationRetryAlgo = mInnerAccessSurrogate as PatientOperationRetryAlgo;
                    // The inner algorithm gets the delegate and arguments directly, skipping its
                    // retryMethod, so it makes no server check and gets no new operation ID of its
                    // own.
                    innerPatientOperationRetryAlgo.setMethodAndArguments(mDelegateMethod, ref mArguments);
                    innerPatientOperationRetryAlgo.doAccess();
                    // Rethrows an inner failure, with contention converted to the dismissed fault,
                    // and the catch below records it here.
                    mReturnedValue = innerPatientOperationRetryAlgo.getReturnedValue();
                }
                else
                {
                    // Without a base algorithm each access gets a fresh GeneralRetryAlgo(5): up to
                    // six attempts, waiting 2, 4 and 6 seconds before the last three.
                    Autodesk.Revit.CloudWorksharing.Shared.IModelAccessRetryAlgorithm baseRetryAlgo = mBaseRetryAlgo ?? new GeneralRetryAlgo(5);
                    mReturnedValue = baseRetryAlgo.retryMethod(mDelegateMethod, ref mArguments);

                }
                mIsReturned = true;
            }
            catch (Exception e)
            {
                Autodesk.Revit.RS.Common.ClientServer.Proxy.ProxyProvider.Instance.ClearProxyCache();
                mLastException = e;
                mIsReturned = false;
            }
        }

        public bool IsDone
        {
            get
            {
                // True when any inner algorithm is done and the outcome is final: either a failure
                // the hook won't retry, or a value it accepts. For example, a contention fault in
                // ModelAccessContentionRetryAlgo keeps this false.
                return (mInnerAccessSurrogate == null || mInnerAccessSurrogate.IsDone) && (
                        (!mIsReturned && !shouldRetryForException(mLastException)) ||
                         (mIsReturned && !shouldRetryForReturnedValue(mReturnedValue)));
            }
        }

        public bool Succeeded
        {
            get
            {
                // Also requires a return, an accepted value and, when chained, inner success.
                return (mInnerAccessSurrogate == null || mInnerAccessSurrogate.Succeeded) && (
                        mIsReturned && !shouldRetryForReturnedValue(mReturnedValue));
            }
        }

        public void cancel()
        {
            mIsCancelled = true;
        }


        /// <summary>
        /// Set only by the chaining constructor; when non-null it takes precedence over
        /// mBaseRetryAlgo.
        /// </summary>
        private IAccessSurrogate mInnerAccessSurrogate;
        private Autodesk.Revit.CloudWorksharing.Shared.IModelAccessRetryAlgorithm mBaseRetryAlgo;
        private MulticastDelegate mDelegateMethod;
        private object[] mArguments;
        private object mReturnedValue;
        private Exception mLastException;
        private bool mIsReturned;
        private bool mIsCancelled;
        private ICentralLockedCallBackWrapper mCentralLockedCallBackWrapper;
    }
}
