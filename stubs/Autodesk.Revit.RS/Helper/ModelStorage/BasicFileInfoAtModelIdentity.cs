// Stand-in for the cloud model server's client-server library: the basic information of a file that knows its model and the central version it holds.
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;

namespace Autodesk.Revit.RS.Common.ClientServer.Helper.ModelStorage
{
    public class BasicFileInfoAtModelIdentity : BasicFileInfo
    {
        public ModelIdentity Identity { get; set; }

        public int LatestCentralVersion { get; set; }

        public GUIDValue LatestCentralEpisodeGUID { get; set; }
    }
}
