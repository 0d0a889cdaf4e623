/*
 * Fetches one cloud model's metadata from the models data service and returns its last
 * modification time and last editor as a small JSON string. The constructor stores a provider that
 * hands out a client per region. getModelSWCStatusAsync builds the request, awaits the regional
 * client and lets Utility journal and check the outcome. It then packs the two fields into
 * SWCStatus and serializes that with Json.NET, returning null instead of JSON when the status
 * check fails.
 */
using Autodesk.C4R.Model.Client;
using Autodesk.C4R.Model.Client.DataContracts;
using Autodesk.Revit.CloudWorksharing.Shared;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace ModelBrowserDB.C4R
{
    public class ManagementServiceClient
    {
        private readonly ICloudWorksharingClientProvider<IModelsDataClient> _modelsDataClientProvider;

        public ManagementServiceClient(ICloudWorksharingClientProvider<IModelsDataClient> modelsDataClientProvider)
        {
            _modelsDataClientProvider = modelsDataClientProvider;
        }

        public async Task<string> getModelSWCStatusAsync(string region, Guid projectGuid, Guid modelGuid)
        {
            // The attempt is journaled before the request is sent, so the log shows it even when
            // the call later fails.
            Utility.JournalCollaborationStatus(
                "ModelBrowserDB.C4R.ManagementServiceClient.getModelAsync",
                $"get model '{modelGuid}' in project '{projectGuid}'");

            GetModelRequest request = new GetModelRequest
            {
                ProjectId = projectGuid,
                ModelId = modelGuid
            };
            var client = _modelsDataClientProvider.GetClient(region);
            Task<GetModelResponse> task = client.GetModelAsync(request);
            await task.ConfigureAwait(false);

            if (!Utility.CheckRequestSuccess(
                "ModelBrowserDB.C4R.ManagementServiceClient.getModelAsync",
                $"get model '{modelGuid}' in project '{projectGuid}'",
                task))
            {
                return null;
            }
            var model = task.Result.Model;

            var modifedDate = model.LastTimeModified; 
            // Json.NET writes a Utc value with a trailing Z and an Unspecified one with no offset,
            // so relabelling the kind (without shifting the clock value) makes the JSON state UTC
            // explicitly.
            if (modifedDate.Kind == DateTimeKind.Unspecified)
            {
                
                modifedDate = DateTime.SpecifyKind(modifedDate, DateTimeKind.Utc); // The date is already UTC... but this wants it stated explicitly
            }

            var modifiedBy = model.LastUserEdited;

            SWCStatus swc = new SWCStatus
            {
                ModifiedDate = modifedDate,
                ModifiedBy = modifiedBy
            };
            return JsonConvert.SerializeObject(swc);
        }
    }
    /// <summary>
    /// The JsonProperty attributes give the camel-case keys modifiedDate and modifiedBy in the
    /// serialized output.
    /// </summary>
    public class SWCStatus
    {
        [JsonProperty("modifiedDate")] 
        public DateTime ModifiedDate { get; set; }

        [JsonProperty("modifiedBy")] 
        public string ModifiedBy { get; set; }
    }
}
