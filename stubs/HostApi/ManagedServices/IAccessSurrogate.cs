// Stand-in for the host's API: one access to a central model that the host's patient loop repeats until it is done.
namespace ManagedServices
{
    public interface IAccessSurrogate
    {
        void doAccess();

        bool IsDone { get; }

        bool Succeeded { get; }

        void cancel();
    }
}
