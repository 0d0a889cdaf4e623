// Stand-in for the cloud model service client: one user's request to edit an element or workset.
namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class EditingRequest
    {
    }
}
