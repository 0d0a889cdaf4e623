// Stand-in for the cloud model server's client-server library: what a commit tells of itself: its comment, and the folder and name of a new model.
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess
{
    [Serializable]
    public class CommitWriteDataInfo
    {
        public string Comment { get; set; }

        public string FolderId { get; set; }

        public string ModelName { get; set; }
    }
}
