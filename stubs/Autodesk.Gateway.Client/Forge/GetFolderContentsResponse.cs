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
    public class GetFolderContentsResponse : RestResponse
    {
        /// <summary>The JSON:API body: its included resources carry each model's type and GUID.</summary>
        public DocumentRoot<List<JObject>> Document { get; set; } = new DocumentRoot<List<JObject>>();
        public List<Folder> Folders { get; set; } = new List<Folder>();
        public List<Item> FolderItems { get; set; } = new List<Item>();
        public Maybe<PageParams> NextPage { get; set; }
    }
}
