// Stand-in for the cloud model server's client-server library: the kinds of a model's data parts (the same values as the model data contracts' own).
namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    public enum ModelDataResourceType
    {
        GlobalData,
        HistoryTable,
        ElementTable,
        ContentDocuments,
        WorksetTable,
        IncrementTable,
        Formats,
        Contents,
        Preview,
        BasicFileInfo,
        TransmissionData,
        ProjectInformation,
        ElementStream,
        PermissionsData,
        BackupElementsAndWorksetsPermissionData,
        LinkData,
        SteelIncrementStream,
        MaterialAsset,
        Invalid = -1,
    }
}
