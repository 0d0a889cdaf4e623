using Autodesk.Http;
using System.Collections.Generic;

namespace Autodesk.Logging
{
    /// <summary>
    /// Event Builder interface.
    /// </summary>
    public interface IEventBuilder
    {
        /// <summary>
        /// Builds the <see cref="Dictionary{TKey, TValue}"/> for Logging Event.
        /// </summary>
        Dictionary<string, object> BuildEvent(IRestClientContext clientContext);

        /// <summary>
        /// Builds the <see cref="Dictionary{TKey, TValue}"/> for Logging Event.
        /// </summary>
        /// <param name="durationInMilliseconds">Duration of HttpRequest until response is retrieved.</param>
        Dictionary<string, object> BuildEvent(IRestClientContext clientContext, long durationInMilliseconds);
    }
}
