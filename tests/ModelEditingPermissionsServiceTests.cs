using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>Part 081: the model editing permissions add-in, loaded through the host stand-in.</summary>
    public class ModelEditingPermissionsServiceTests
    {
        [Fact]
        public void StartupRegistersThePermissionsServiceWhenTheHostConfiguresTheExtendedApi()
        {
            var output = new StringWriter();
            using (TestHost.Start(output, "Autodesk.Revit.CloudWorksharing.ModelEditingPermissions"))
            {
                Assert.Contains("CloudWorksharingModelEditingPermissionsApplication started, Succeeded", output.ToString());
                Assert.Contains("extended API: registers IModelEditingPermissionsService as ModelEditingPermissionsService", output.ToString());
            }
        }
    }
}
