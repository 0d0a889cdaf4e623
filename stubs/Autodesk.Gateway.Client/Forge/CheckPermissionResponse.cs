// Stand-in for the cloud gateway's REST client library: the data-management client's response (a paged one says its next page).
using System.Collections.Generic;
using Autodesk.Extensions;
using Autodesk.Gateway.Client.Entities;
using Autodesk.Gateway.Client.Entities.Generic;
using Autodesk.Http;
using JsonApiSerializer.JsonApi;
using Newtonsoft.Json.Linq;

namespace Autodesk.Gateway.Client.Forge
{
    public class CheckPermissionResponse : RestResponse
    {
        public DocumentRoot<CheckPermissionResult> PermissionsData { get; set; }
    }
}
