using System;
using System.Windows.Controls;
using Autodesk.UI.Windows.WebOnDesktop.Controls;

namespace ProjectBrowser
{
	/// <summary>
	/// Interface used to dispatch events.
	/// </summary>
	public interface IEventDispatcher
	{
		/// <summary>
		/// Dispatch event.
		/// </summary>
		/// <param name="parameters">Event parameters.(name and other info).</param>
		void DispatchEvent(params object[] parameters);
	}

	/// <summary>
	/// Interface used to handle events.
	/// </summary>
	public interface IEventObserver
	{
		/// <summary>
		/// Get unique identification of observer which handles events.
		/// </summary>
		Guid Id { get; }
		
		/// <summary>
		/// Handle event(s).
		/// </summary>
		/// <param name="parameters">Event informations.</param>
		void HandleEvent(params object[] parameters);
	}
}
