// Stand-in for the cloud model service client: one user of a model.
namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class User
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
    }
}
