// Stand-in for the cloud gateway's REST client library: an item that is a cloud workshared model.
using System;
using Autodesk.Extensions;

namespace Autodesk.Gateway.Client.Entities.Generic
{
    public class C4RModelItem : Item
    {
        public const string C4RModelExtensionType = "items:autodesk.bim360:C4RModel";

        public C4RModelItem() { Extension.Type = C4RModelExtensionType; }

        public Guid ModelGuid { get; set; }
        public Guid ProjectGuid { get; set; }
        /// <summary>The item the model was first published as; null when it was removed or never published.</summary>
        public Urn OriginalItemUrn { get; set; }
    }
}
