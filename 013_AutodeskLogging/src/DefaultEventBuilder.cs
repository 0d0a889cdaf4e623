/*
 * Turns a REST client call into a logging event dictionary holding the request method, URL and
 * headers plus the response status code and headers. A positive duration adds one more entry.
 */
using Autodesk.Extensions;
using Autodesk.Http;
using System.Collections.Generic;

namespace Autodesk.Logging
{
    /// <summary>
    /// Default Logging Event Builder.
    /// </summary>
    public class DefaultEventBuilder : IEventBuilder
    {
        public static readonly string RequestMethod = nameof(RequestMethod);
        public static readonly string RequestHeaders = nameof(RequestHeaders);
        public static readonly string RequestUrl = nameof(RequestUrl);
        public static readonly string ResponseCode = nameof(ResponseCode);
        /// <summary>
        /// The key string differs from the field name, so the event entry appears as
        /// RequestDuration.
        /// </summary>
        public static readonly string ResponseDuration = "RequestDuration";
        public static readonly string ResponseHeaders = nameof(ResponseHeaders);

        public Dictionary<string, object> BuildEvent(IRestClientContext clientContext)
        {
            // The value -1 fails the positive check in the two-argument overload, so no duration
            // entry is added.
            return BuildEvent(clientContext, -1);
        }

        public Dictionary<string, object> BuildEvent(IRestClientContext clientContext, long durationInMilliseconds)
        {
            Check.IsNotNull(clientContext, nameof(clientContext));
           
            // Request members are read without null checks, so RequestContext, its HttpRequest and
            // ResponseContext must be non-null. A null HttpResponse stores null for both the
            // status code and the response headers.
            var builder = new Dictionary<string, object>
            {
                {RequestMethod, clientContext.RequestContext.HttpRequest.Method},
                {RequestUrl, clientContext.RequestContext.HttpRequest.RequestUri},
                {ResponseCode, clientContext.ResponseContext.HttpResponse?.StatusCode},
                {RequestHeaders, clientContext.RequestContext.HttpRequest.Headers},
                {ResponseHeaders, clientContext.ResponseContext.HttpResponse?.Headers}
            };

            // A zero or negative duration is left out, so a call timed at 0 ms gets no duration
            // entry.
            if (durationInMilliseconds > 0)
            {
                builder.Add(ResponseDuration, durationInMilliseconds);
            }

            return builder;
        }
    }
}
