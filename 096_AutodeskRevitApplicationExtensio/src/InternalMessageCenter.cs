/*
 * Lets callers post messages that one background task delivers to listeners subscribed by message
 * type id. PostMessage enqueues and signals; DeliverMessages wakes on that signal or on the stop
 * signal and drains the queue. Start must run before Stop.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Revit.ApplicationExtensions
{

	public class InternalMessageCenter : IInternalMessageCenter
	{
		/// <summary>
		/// Outer key is the message type id and inner key is the listener id, so a second
		/// subscription under the same listener id is ignored.
		/// </summary>
		private readonly ConcurrentDictionary<Guid, ConcurrentDictionary<Guid, IInternalMessageListener>> _listeners;
		private readonly ConcurrentQueue<InternalMessage> _messageQueue;
		private readonly AutoResetEvent _messagesAvialable;
		private readonly AutoResetEvent _toStop;
		private Task _messageDeliverer;

		public InternalMessageCenter()
		{
			_listeners = new ConcurrentDictionary<Guid, ConcurrentDictionary<Guid, IInternalMessageListener>>();
			_messageQueue = new ConcurrentQueue<InternalMessage>();
			_messagesAvialable = new AutoResetEvent(false);
			_toStop = new AutoResetEvent(false);
			_messageDeliverer = null;
		}

		public void PostMessage(InternalMessage message)
		{
			_messageQueue.Enqueue(message);
			// Posts that arrive before the loop wakes leave a single signal, but the loop drains
			// the whole queue.
			_messagesAvialable.Set();
		}

		public void SubscribeToMessage(Guid messageTypeId, IInternalMessageListener messageListener)
		{
			var subscribers = _listeners.GetOrAdd(messageTypeId, new ConcurrentDictionary<Guid, IInternalMessageListener>());
			subscribers.TryAdd(messageListener.MessageListenerId, messageListener);
		}

		public void UnsubscribeToMessage(Guid messageTypeId, Guid messageListenerId)
		{
			if (_listeners.TryGetValue(messageTypeId, out var subscribers))
			{
				subscribers.TryRemove(messageListenerId, out IInternalMessageListener outMessage);
			}
		}

		public void Start()
		{
			_messageDeliverer = Task.Run(DeliverMessages);
		}

		public void Stop()
		{
			_toStop.Set();
			// Waits at most 100 ms and ignores whether the loop finished.
			_ = _messageDeliverer.Wait(100);
		}

		private void DeliverMessages()
		{
			// If both are set, WaitAny returns the lower index, so stop wins and queued messages
			// stay undelivered.
			var waitHandles = new WaitHandle[] { _toStop, _messagesAvialable };

			while (true)
			{
				int eventIndex = WaitHandle.WaitAny(waitHandles);

				if (eventIndex == 0)
				{
					return;
				}

				while (_messageQueue.TryDequeue(out var message))
				{
					DeliverMessage(message);
				}
			}
		}

		private void DeliverMessage(InternalMessage message)
		{
			// A message whose type has no subscribers is dropped.
			if (!_listeners.TryGetValue(message.TypeId, out var subscribers))
			{
				return;
			}

			foreach (var subscriber in subscribers.Values)
			{
				try
				{                 
					    // The try/catch stops one subscriber's exception from skipping the rest;
					    // the call's return value is discarded.
					    subscriber.RecieveMessageAsync(message);		
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
