// Stand-in for the cloud model server's client-server library: the data parts of a model, by the version that last wrote them.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [Serializable]
    public class ModelDataResourceMap : Dictionary<ModelVersion, Dictionary<ModelDataResourceInfo, ModelDataResourceMetadata>>
    {
    }
}
