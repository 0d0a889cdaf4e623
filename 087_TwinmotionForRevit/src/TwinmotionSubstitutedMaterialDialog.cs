/*
 * Declares the delegate signatures for a command's availability check and its execution, and the
 * list and grid layouts for substitution views.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using UserInterfaceUtility.Framework.Processes;
using TwinmotionForRevit;

namespace TwinmotionForRevit
{
	public delegate void CanExecuteFunc(CanExecuteEventArgs args);
	public delegate Result ExecuteFunc(UIApplication InUIApplication, ref string OutCommandMessage, ElementSet OutElements);

	public enum SubstitutionLayoutType
	{
		List = 0,
		Grid = 1
	};
}
