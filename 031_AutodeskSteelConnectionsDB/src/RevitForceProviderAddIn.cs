namespace Autodesk.SteelConnectionsDB
{
    /// <summary>Registered with the host's force computation command: the steel add-in gives joint design the member forces it reads from the host's elements.</summary>
    internal class RevitForceProviderAddIn
    {
    }
}
