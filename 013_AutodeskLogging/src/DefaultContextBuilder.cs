/*
 * Builds the logging context for a REST client call as a dictionary with one entry: the machine's
 * local time at build time, under the ServerTime key. The client context must be non-null but is
 * not otherwise read.
 */
using Autodesk.Extensions;
using Autodesk.Http;
using System;
using System.Collections.Generic;

namespace Autodesk.Logging
{
    /// <summary>
    /// Default Logging Context Builder. 
    /// </summary>
    public class DefaultContextBuilder : IContextBuilder
    {
        public static readonly string ServerTime = nameof(ServerTime);

        public Dictionary<string, object> BuildContext(IRestClientContext clientContext)
        {
            Check.IsNotNull(clientContext, nameof(clientContext));

            var context = new Dictionary<string, object>();

            context.Add(ServerTime, DateTime.Now);

            return context;
        }
    }
}
