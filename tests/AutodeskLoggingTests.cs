/*
 * Tests the default event and context builders directly. A duration is added to the event only
 * when one is given and it is not zero, and the response code is null before any response. Both
 * builders throw ArgumentNullException for a null context.
 */
using System;
using Autodesk.Logging;
using Xunit;

namespace Tests
{
    public class AutodeskLoggingTests
    {
        [Fact]
        public void AnEventWithNoKnownDurationLeavesTheDurationOut()
        {
            var context = RestTestServer.Call("/items/1");
            var logEvent = new DefaultEventBuilder().BuildEvent(context);
            Assert.False(logEvent.ContainsKey(DefaultEventBuilder.ResponseDuration));
            Assert.Null(logEvent[DefaultEventBuilder.ResponseCode]);
            // Zero counts as no known duration and is left out, while 5 is stored as 5L under
            // "RequestDuration".
            Assert.False(new DefaultEventBuilder().BuildEvent(context, 0).ContainsKey(DefaultEventBuilder.ResponseDuration));
            Assert.Equal(5L, new DefaultEventBuilder().BuildEvent(context, 5)["RequestDuration"]);
        }

        [Fact]
        public void BuildersRefuseAMissingContext()
        {
            // The parameter name is checked as well, so the exception must name clientContext.
            Assert.Equal("clientContext", Assert.Throws<ArgumentNullException>(() => new DefaultContextBuilder().BuildContext(null)).ParamName);
            Assert.Throws<ArgumentNullException>(() => new DefaultEventBuilder().BuildEvent(null, 1));
        }
    }
}
