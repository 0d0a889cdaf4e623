// Stand-in for the host's API: CheckoutStatus, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public enum CheckoutStatus
    {
        OwnedByCurrentUser,
    }
}
