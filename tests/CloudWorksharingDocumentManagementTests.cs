using System.IO;
using Xunit;

namespace Tests
{
    public class CloudWorksharingDocumentManagementTests
    {
        [Fact]
        public void StartRegistersTheLookupEntitlementAndDocumentManagementServices()
        {
            var output = new StringWriter();
            using (TestHost.Start(output, "Autodesk.Revit.CloudWorksharing.DocumentManagement"))
            {
            }
            var log = output.ToString();
            Assert.Contains("DocumentManagementApplication started, Succeeded", log);
            Assert.Contains("registers ISynchronousManagementClientAccess as SynchronousManagementClientAccess", log);
            Assert.Contains("registers IRcmEntitlementAccessor as ManagementClientWrapper", log);
            Assert.Contains("registers ICloudWorksharingDocumentManagementService as CloudWorksharingDocumentManagementService", log);
        }
    }
}
