/*
 * Sorts exceptions from model-service and storage calls into groups and turns each group into a
 * client-side exception type. Every Handle method either throws its mapped exception or returns
 * false, so a caller can try the handlers one after another until one throws. None of them ever
 * returns true. The handlers for communication, inside, data, permission, initializing and
 * contention faults keep the original exception as the inner exception. The handlers for missing,
 * corrupted, authentication and authorization faults throw new exceptions without the original
 * message or inner exception.
 */
using System;
using System.ServiceModel;

using Amazon.S3;

using DataStorageClient.Exceptions;

using Autodesk.Revit.RS.Common.ClientServer.DataContract;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.System;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Authorization;
using Autodesk.Revit.RS.Common.ClientServer.Helper.Exceptions;

namespace Autodesk.Revit.CloudWorksharing.ModelData.ModelService
{
    public static class DataStorageExceptionHandlerUtility
    {
        #region HandleException

        /// <summary>
        /// An exception that is already a ServerCommunicationException is wrapped again in a new
        /// one. Handling it twice therefore nests one more layer each time.
        /// </summary>
        public static bool HandleServiceCommunicationException(Exception e)
        {
            if (IsServiceCommunicationException(e) || e is ServerCommunicationException)
            {
                throw new ServerCommunicationException(e.Message, e);
            }

            return false;
        }

        public static bool IsGeneralServiceFault(Exception ex)
        {
            return (ex is FaultException<ServiceFault>);
        }

        /// <summary>
        /// The order of the checks matters. ProxyGenerationException counts first. Then any
        /// FaultException is excluded before the CommunicationException test, because in WCF
        /// FaultException derives from CommunicationException, and without this check every service
        /// fault would be classed as a transport failure.
        /// </summary>
        public static bool IsServiceCommunicationException(Exception e)
        {
            if (e is ProxyGenerationException)
            {
                return true;
            }

            if (e is FaultException)
            {
                return false;
            }

            if (e is CommunicationException || e is ObjectDisposedException || e is TimeoutException ||
                   e is ServiceActivationException || e is UriFormatException || e is QuotaExceededException)
            {
                return true;
            }

            // Errors reported by the Amazon S3 client are treated as communication failures as
            // well.
            if (e is AmazonS3Exception)
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// Always throws, so the declared bool is never returned. It serves as the catch-all for
        /// exceptions no other handler claimed.
        /// </summary>
        public static bool HandleServiceInsideException(Exception e)
        {
                throw new ServerServiceInsideException(e.Message, e);
        }

        /// <summary>
        /// Treats any of the listed model-level faults as a data exception. Other fault types fall
        /// through and return false.
        /// </summary>
        public static bool HandleServiceDataException(Exception e)
        {
            if (e is FaultException<ModelAccessContentionFault> ||
                e is FaultException<ModelAccessDeniedFault> ||
                e is FaultException<ModelCorruptedFault> ||
                e is FaultException<ModelDataAccessTokenExpiredFault> ||
                e is FaultException<ModelDataAccessTokenInvalidFault> ||
                e is FaultException<ModelFault> ||
                e is FaultException<ModelHasNewVersionFault> ||
                e is FaultException<ModelIncompatibleRollbackFault> ||
                e is FaultException<ModelIncompatibleRelinquishFault> ||
                e is FaultException<ModelIncompatibleSTCWithoutSaveFault> ||
                e is FaultException<ModelMissingFault>)
            {
                throw new ServerDataException(e.Message, e);
            }

            return false;
        }


        public static bool HandleServicePermissionException(Exception e)
        {
            if (!(e is FaultException))
                return false; // not data permission exception anyway

            // Only a corrupted permission source is mapped here. Every other fault returns false.
            if (e is FaultException<PermissionSourceCorruptionFault>)
            {
                throw new ServerPermissionException(e.Message, e);
            }

            return false;
        }
                
        public static bool HandleModelInitializingException(Exception e)
        {
            if (!(e is FaultException))
                return false; // not data permission exception anyway

            if (e is FaultException<ModelAlreadyExistsFault>)
            {
                throw new CentralModelAlreadyExistsException(e.Message, e);
            }
            // The typed fault carries a list of naming errors in its Detail. That list is passed
            // on so callers can see which conventions the name broke.
            var nameBreaksConventionException = e as FaultException<ModelNameBreaksConventionFault>;
            if (nameBreaksConventionException != null)
            {
                throw new ModelNameBreaksConventionException(nameBreaksConventionException.Detail.Errors, e);
            }

            return false;
        }

        public static bool HandleModelMissingException(Exception e, ServiceModelSessionToken modelSessionToken)
        {
            // A ServerModelMissingException that has already been mapped is replaced by a fresh
            // one, which drops its message and inner exception.
            if (e is FaultException<ModelMissingFault> ||
                e is ServerModelMissingException)
            {
                throw new ServerModelMissingException();
            }

            return false;
        }

        public static bool HandleModelCorruptedException(Exception e)
        {
            if (e is FaultException<ModelCorruptedFault>)
            {
                throw new ServerModelCorruptedException();
            }

            return false;
        }

        public static bool HandleAuthenticationException(Exception e)
        {
            if (e is FaultException<UnauthenticatedUserFault>)
            {
                throw new ServerUnauthenticatedUserException();
            }

            return false;
        }

        public static bool HandleAuthorizationException(Exception e)
        {
            if (e is FaultException<UnauthorizedResourceFault>)
            {
                throw new ServerUnauthorizedResourceException();
            }

            return false;
        }

        public static bool HandleModelAccessContentionException(Exception e)
        {
            if (e is FaultException<ModelAccessContentionFault>)
            {
                throw new ServerModelLockBusyException(e.Message, e);
            }

            return false;
        }

        #endregion
    }
}
