// Stand-in for the cloud model service client: one data part of a cloud model: its kind, number, revision, file and size.
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;

namespace Autodesk.C4R.Model.Client.DataContracts.ModelData
{
    public class DataResource
    {
        public ModelDataResourceType Type { get; set; }
        public uint Number { get; set; }
        public uint Revision { get; set; }
        public string FileName { get; set; }
        public ulong Size { get; set; }
    }
}
