/*
 * Tests that the message center provided by the ApplicationExtensions add-in delivers a posted
 * message to the listeners subscribed to its type id and not to listeners of other types. It also
 * checks that a throwing listener does not block delivery to the rest, that unsubscribing stops
 * delivery, and that nothing is delivered once the host session is disposed. Each listener adds
 * incoming messages to a blocking collection, so a test can wait for deliveries that arrive on
 * another thread.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Revit.ApplicationExtensions;
using Xunit;

namespace Tests
{
    public class ApplicationExtensionsTests
    {
        /// <summary>
        /// Adds the message before it may throw, so even a failing listener shows that it was
        /// reached.
        /// </summary>
        private class Listener : IInternalMessageListener
        {
            public readonly BlockingCollection<InternalMessage> Received = new BlockingCollection<InternalMessage>();
            public bool Throws;

            public Guid MessageListenerId { get; } = Guid.NewGuid();

            public Task RecieveMessageAsync(InternalMessage message)
            {
                Received.Add(message);
                if (Throws)
                {
                    throw new InvalidOperationException("listener failed");
                }
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Waits up to five seconds for the next delivery and returns null on timeout, so a missing
        /// message fails the assertion instead of hanging the test.
        /// </summary>
        private static InternalMessage Next(Listener listener) => listener.Received.TryTake(out var message, 5000) ? message : null;

        [Fact]
        public void PostedMessagesReachTheListenersOfTheirType()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "Autodesk.Revit.ApplicationExtensions"))
            {
                var center = session.Application.GetExtendedApiService<IInternalMessageCenter>();
                var type = Guid.NewGuid();
                var failing = new Listener { Throws = true };
                var listener = new Listener();
                var other = new Listener();
                center.SubscribeToMessage(type, failing);
                center.SubscribeToMessage(type, listener);
                center.SubscribeToMessage(Guid.NewGuid(), other);

                var message = new InternalMessage { TypeId = type };
                center.PostMessage(message);
                // A listener that throws does not keep the message from the others.
                Assert.Same(message, Next(listener));
                Assert.Same(message, Next(failing));
                Assert.Equal(0, other.Received.Count);

                center.UnsubscribeToMessage(type, listener.MessageListenerId);
                center.PostMessage(new InternalMessage { TypeId = type });
                // Waiting for the second message at the failing listener comes before checking
                // that the unsubscribed listener got nothing.
                Assert.NotNull(Next(failing));
                Assert.Equal(0, listener.Received.Count);
            }
            // Checked after the using block, since the shutdown line is written only when the
            // session is disposed.
            Assert.Contains("extended API: registers IInternalMessageCenter as InternalMessageCenter", output.ToString());
            Assert.Contains("add-in ApplicationExtensions: shut down, Succeeded", output.ToString());
        }

        [Fact]
        public void NothingIsDeliveredAfterShutdown()
        {
            var session = TestHost.Start(new StringWriter(), "Autodesk.Revit.ApplicationExtensions");
            var center = session.Application.GetExtendedApiService<IInternalMessageCenter>();
            var type = Guid.NewGuid();
            var listener = new Listener();
            center.SubscribeToMessage(type, listener);
            session.Dispose();
            center.PostMessage(new InternalMessage { TypeId = type });
            // No delivery can be awaited here, so a short sleep gives a late delivery the chance
            // to arrive before the count is checked.
            Thread.Sleep(200);
            Assert.Equal(0, listener.Received.Count);
        }
    }
}
