using Autodesk.Http;
using System.Collections.Generic;

namespace Autodesk.Logging
{
    /// <summary>
    /// Context Builder interface.
    /// </summary>
    public interface IContextBuilder
    {
        /// <summary>
        /// Builds the <see cref="Dictionary{TKey, TValue}"/> for Logging Context.
        /// </summary>
        Dictionary<string, object> BuildContext(IRestClientContext clientContext);
    }
}
