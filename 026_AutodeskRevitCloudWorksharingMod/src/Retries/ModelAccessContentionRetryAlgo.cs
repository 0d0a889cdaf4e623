/*
 * Treats model-access contention as a reason to keep waiting, adding it to the patient-operation
 * retry logic. The constructors either wrap a plain retry algorithm or chain onto another patient
 * algorithm.
 */
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;
using DataStorageClient.Exceptions;
using ManagedServices;
using System;
using System.ServiceModel;

namespace Autodesk.Revit.CloudWorksharing.ModelData.Retries
{
    public class ModelAccessContentionRetryAlgo : PatientOperationRetryAlgo
    {
        /// <summary>
        /// Passes a null base algorithm, so each access falls back to GeneralRetryAlgo(5).
        /// </summary>
        public ModelAccessContentionRetryAlgo(ServiceModelSessionToken sessionToken, string accessDesc, ICentralLockedCallBackWrapper centralLockedCallBackWrapper)
            : this(sessionToken, accessDesc, null, centralLockedCallBackWrapper)
        {
        }

        public ModelAccessContentionRetryAlgo(ServiceModelSessionToken sessionToken, string accessDesc, Autodesk.Revit.CloudWorksharing.Shared.IModelAccessRetryAlgorithm baseRetryAlgo, ICentralLockedCallBackWrapper centralLockedCallBackWrapper)
            : base(sessionToken, accessDesc, baseRetryAlgo, centralLockedCallBackWrapper)
        {
        }

        /// <summary>
        /// Takes the session token and description from the wrapped algorithm; no locked-central
        /// callback is kept.
        /// </summary>
        public ModelAccessContentionRetryAlgo(PatientOperationRetryAlgo innerPatientOperationRetryAlgo)
            : base(innerPatientOperationRetryAlgo)
        {
        }

        /// <summary>
        /// Contention exceptions keep IsDone false so the access is repeated; anything else is
        /// judged by the base hook, which returns false.
        /// </summary>
        protected override bool shouldRetryForException(Exception e)
        {
            // case 0: the retry fault takes priority over other cases
            if (e is FaultException<Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess.ModelAccessContentionFault> ||
                e is CentralModelAccessContentionException)
            {
                return true;
            }
            return base.shouldRetryForException(e);
        }
    }
}
