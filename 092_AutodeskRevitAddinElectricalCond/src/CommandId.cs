namespace Autodesk.Revit.Addin.ElectricalConductorCableUI
{
    /// <summary>The commands of the settings pages' content tools, as the page sends them back to onCommand.</summary>
    internal enum CommandId
    {
        AddRow,
        DuplicateRow,
        RemoveRow,
    }
}
