using System;

namespace Autodesk.Revit.ApplicationExtensions
{
	/// <summary>
	/// An in-process message hub: messages posted are delivered to the listeners of their type.
	/// </summary>
	public interface IInternalMessageCenter
	{
		void PostMessage(InternalMessage message);

		void SubscribeToMessage(Guid messageTypeId, IInternalMessageListener messageListener);

		void UnsubscribeToMessage(Guid messageTypeId, Guid messageListenerId);
	}
}
