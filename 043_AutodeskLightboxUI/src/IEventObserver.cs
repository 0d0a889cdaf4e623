using System;

namespace Autodesk.LightboxUI
{
    public interface IEventObserver
    {
        /// <summary>
        /// Identifies the observer, so it can be told apart when it is added or removed.
        /// </summary>
        Guid Id { get; }

        void HandleEvent(params object[] parameters);
    }
}
