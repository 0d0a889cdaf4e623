using System;

namespace Autodesk.Revit.ApplicationExtensions
{
	/// <summary>
	/// A message of the hub; its type decides which listeners receive it.
	/// </summary>
	public class InternalMessage
	{
		public Guid TypeId { get; set; }
	}
}
