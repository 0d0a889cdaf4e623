/*
 * Checks how CentralModelException and ServiceException turn caught exceptions into their own
 * types, matching fault details by their simple class name. A mapped fault or exception is thrown
 * again as its mapped type, carrying the reason as message and a fixed description; a
 * communication failure is wrapped with the original as inner exception; one that neither map
 * knows makes both factories return false.
 */
using System;
using System.ServiceModel;
using DataStorageClient.Exceptions;
using Xunit;

namespace Tests
{
    /// <summary>Fault details as the server sends them: matched by their simple class name.</summary>
    public class ServiceFault { }
    /// <summary>
    /// Its simple name is in neither map, so neither factory converts it.
    /// </summary>
    public class UnlistedFault { }

    public class CloudWorksharingSharedTests
    {
        [Fact]
        public void DismissedContentionFaultBecomesItsOwnCentralModelException()
        {
            // The fault's reason becomes the thrown exception's Message, and GetErrorDesciption
            // gives the fixed description for dismissed contention.
            var fault = new FaultException<ModelAccessContentionRetryDismissedFault>(new ModelAccessContentionRetryDismissedFault(), "model busy");
            var thrown = Assert.Throws<CentralModelAccessContentionRetryDismissedException>(() => CentralModelException.CreateCentralModelException(fault));
            Assert.Equal("model busy", thrown.Message);
            Assert.Equal("The central model is being accessed by another client, and the user dismisses the retry.", thrown.GetErrorDesciption());
        }

        [Fact]
        public void CommunicationFailureIsWrappedWithTheNetworkErrorText()
        {
            var timeout = new TimeoutException("no answer");
            // A timeout counts as a communication failure: it is wrapped, not replaced, so the
            // same object is the InnerException.
            var thrown = Assert.Throws<ServerCommunicationException>(() => ServiceException.CreateServiceOrServiceCommunicationException(timeout));
            Assert.Same(timeout, thrown.InnerException);
            Assert.Equal("The server-based central model could not be accessed because of a network communication error.", thrown.GetErrorDesciption());
        }

        [Fact]
        public void ServiceFaultIsLeftToTheServiceMapAndAMissingServerModelBecomesCentralModelMissing()
        {
            var fault = new FaultException<ServiceFault>(new ServiceFault(), "server down");
            // ServiceFault is no central model fault, so the first factory returns false and the
            // service factory throws ServiceException with the reason as message.
            Assert.False(CentralModelException.CreateCentralModelException(fault));
            var service = Assert.Throws<ServiceException>(() => ServiceException.CreateServiceOrServiceCommunicationException(fault));
            Assert.Equal("server down", service.Message);

            var missing = Assert.Throws<CentralModelMissingException>(() => CentralModelException.CreateCentralModelException(new ServerModelMissingException("gone")));
            Assert.Equal("The central model is missing.", missing.GetErrorDesciption());
        }

        [Fact]
        public void UnmappedFaultsAreNeitherConvertedNorWrapped()
        {
            // Both a typed fault with an unlisted detail and a plain FaultException without detail
            // fall through both factories.
            foreach (Exception e in new Exception[] { new FaultException<UnlistedFault>(new UnlistedFault(), "odd"), new FaultException("plain") })
            {
                Assert.False(CentralModelException.CreateCentralModelException(e));
                Assert.False(ServiceException.CreateServiceOrServiceCommunicationException(e));
            }
        }
    }
}
