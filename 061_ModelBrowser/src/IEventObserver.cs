/*
 * Contract for an observer with a Guid identity that handles untyped event parameters.
 */
using System;

namespace ModelBrowser
{
    public interface IEventObserver
    {
        Guid Id { get; }

        void HandleEvent(params object[] parameters);
    }
}
