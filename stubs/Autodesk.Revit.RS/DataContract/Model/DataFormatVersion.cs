// Stand-in for the cloud model server's client-server library: the format of a model's data files.
namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    public enum DataFormatVersion
    {
        dataFormat2015 = 2015,
        DataFormat2017 = 2017,
        DFVBundle = 9999,
    }
}
