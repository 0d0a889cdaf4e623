// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.DocumentManagement.IdMappingEventArgs, with the members its callers use.
namespace Autodesk.AdvanceSteel.DocumentManagement
{
    public partial class IdMappingEventArgs
    {
    }
}
