/*
 * Defines a contract for dispatching an event with any number of untyped arguments.
 */
namespace Autodesk.LightboxUI
{
    public interface IEventDispatcher
    {
        /// <summary>
        /// Callers may pass no arguments; the implementer then gets an empty array.
        /// </summary>
        void DispatchEvent(params object[] parameters);
    }
}
