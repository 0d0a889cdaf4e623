/*
 * Routes assertions raised through IAssertHnd to the in-house debug info channel, but only while
 * error messages are enabled in the settings.
 */
using Autodesk.AdvanceSteel.DevUtilities;
using Autodesk.Revit.ApplicationServices;
using System;

namespace Autodesk.SteelConnectionsDB
{
	class AssertHandler : IAssertHnd
	{
		/// <summary>
		/// Shared by all instances; each post uses the next value, starting at zero.
		/// </summary>
		private static int DummyCounter;
		public void Assert(string strMessage, string strFile, uint nLine)
		{
			if (!SteelDwgSettingsManager.Instance.EnableErrorMessages)
				return;
			try
			{
				Application.PostInHouseDbgInfo($"SteelConnectionsCore: {strMessage} on Actual line: {nLine}", "SteelCore", DateTime.Now.ToShortTimeString(), DummyCounter++, strFile);
			}
			catch (Exception e)
			{
				SCAssert.Assert(false, e);
			}
		}
	}
}
