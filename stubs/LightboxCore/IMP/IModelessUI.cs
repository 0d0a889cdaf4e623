// Stand-in for the viewer core library: a modeless window that works on the host's model only when the host grants it
// access (a modeless UI manager asks for it and calls back).
namespace LightboxCore.IMP
{
    public interface IModelessUI
    {
        /// <summary>The host lets the window work on its model now.</summary>
        void AccessGranted();
    }
}
