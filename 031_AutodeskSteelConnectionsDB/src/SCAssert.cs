/*
 * Assertion helper: a false condition posts an in-house debug warning carrying the caller's line
 * and file, taken from the caller-info attributes. When error messages are enabled, it then posts
 * the current stack trace as debug info.
 */
using Autodesk.Revit.ApplicationServices;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Autodesk.SteelConnectionsDB
{
	class SCAssert
	{

		/// <summary>
		///Assertion Method
		/// </summary>
		/// <param name="condition">Boolean to Test</param>
		/// <param name="message">Message to display</param>
		/// <param name="ex">Exception</param>
		internal static void Assert(bool condition, string message = "", Exception ex = null, string user = "Steel Connections", string date = "", [CallerLineNumber] int line = 0, [CallerFilePath] string file = "")
		{
			if (!condition)
			{
				// Separates the caller's text from the exception lines appended after it.
				message += "\n";
				if (ex != null)
				{
					message += "ExceptionMessage:" + ex.Message + "\n";
					if (ex.InnerException != null)
					{
						message += "InnerExceptionMessage:" + ex.InnerException.Message + "\n";
					}
				}
				Application.PostInHouseDbgWarn(message, user, date, line, file);
				ProcessAssert(message, user, date);
			}
		}

		/// <summary>
		/// For catch blocks that only have an exception; it passes an empty message.
		/// </summary>
		internal static void Assert(bool condition, Exception ex, string user = "Steel Connections", string date = "", [CallerLineNumber] int line = 0, [CallerFilePath] string file = "")
		{
			Assert(condition, "", ex, user, date, line, file);
		}

		private static void ProcessAssert(string message, string user, string date)
		{
			// The warning above is posted regardless; only the stack trace depends on this
			// setting.
			if (!SteelDwgSettingsManager.Instance.EnableErrorMessages)
				return;
			string callStack = "Cyborg: Assertion stack trace: " + Environment.StackTrace;

			Application.PostInHouseDbgInfo(callStack, user, date, 66, "F:\\Ship26.4\\2026_px64\\RevitAdditions\\Source\\Addins\\SteelConnections\\Source\\SteelConnectionsDB\\Audit\\SCAssert.cs");
			
		}
		
	}
}
