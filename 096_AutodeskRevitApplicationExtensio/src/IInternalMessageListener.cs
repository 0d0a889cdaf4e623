using System;
using System.Threading.Tasks;

namespace Autodesk.Revit.ApplicationExtensions
{
	/// <summary>
	/// Receives the messages of the types it subscribed to.
	/// </summary>
	public interface IInternalMessageListener
	{
		Guid MessageListenerId { get; }

		Task RecieveMessageAsync(InternalMessage message);
	}
}
