/*
 * Hooks a fixed set of Revit copy, cut, move, rotate, mirror, offset and paste commands so that,
 * while a steel model task is in progress, each is checked before it runs and cancelled if not
 * permitted. RegisterCommands binds every listed command to BeforeExecutedCommand, and
 * UnRegisterCommands removes the bindings for the same list.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.SteelConnectionsUI.Commands
{
	internal class ExtCommands
	{
		/// <summary>
		/// This one list drives both registration and removal, so an added name is bound and
		/// unbound symmetrically; each name is resolved through RevitCommandId.LookupCommandId.
		/// </summary>
		private static List<string> _delegateBeforeExecuteCommands = new List<string>()
		{
			"ID_EDIT_COPY",
			"ID_EDIT_CUT",
			"ID_EDIT_COPY_TO_NEW_FILE",
			"ID_EDIT_MOVE_COPY",
			"ID_EDIT_ROTATE",
			"ID_DEFINE_ROTATION_CENTER",
			"ID_EDIT_MIRROR",
			"ID_OFFSET",
			"ID_EDIT_MIRROR_LINE",
			"ID_EDIT_PASTE",
			"ID_EDIT_PASTE_NO_EVENT",
			"ID_EDIT_PASTE_ALIGNED",
			"ID_EDIT_PASTE_ALIGNED_PICK_LEVEL",
			"ID_EDIT_PASTE_ALIGNED_LEVEL_BY_NAME",
			"ID_EDIT_PASTE_ALIGNED_SAME_PLACE"
		};

		internal static void RegisterCommands(Autodesk.Revit.UI.UIControlledApplication application)
		{
			foreach (string commandName in _delegateBeforeExecuteCommands)
			{
				Autodesk.Revit.UI.RevitCommandId commandId = Autodesk.Revit.UI.RevitCommandId.LookupCommandId(commandName);
				Autodesk.Revit.UI.AddInCommandBinding binding = application.CreateAddInCommandBinding(commandId);
				// Only BeforeExecuted is handled, so the built-in command still runs unless the
				// handler sets Cancel.
				binding.BeforeExecuted += new EventHandler<Autodesk.Revit.UI.Events.BeforeExecutedEventArgs>(BeforeExecutedCommand);
			}
		}

		internal static void UnRegisterCommands(Autodesk.Revit.UI.UIControlledApplication application)
		{
			foreach (string commandName in _delegateBeforeExecuteCommands)
			{
				application.RemoveAddInCommandBinding(Autodesk.Revit.UI.RevitCommandId.LookupCommandId(commandName));
			}
		}

		private static void CanExecuteCmd(object sender, Autodesk.Revit.UI.Events.CanExecuteEventArgs e)
		{
			Autodesk.Revit.UI.UIApplication uiApp = sender as Autodesk.Revit.UI.UIApplication;
			if (uiApp == null)
			{
				e.CanExecute = false;
				return;
			}
			if (uiApp.ActiveUIDocument != null)
			{
				// Allows the command only when the active document is not modifiable, that is,
				// when no transaction is open on it.
				e.CanExecute = !uiApp.ActiveUIDocument.Document.IsModifiable;
				return;
			}
			e.CanExecute = false;
		}

		private static void BeforeExecutedCommand(object sender, Autodesk.Revit.UI.Events.BeforeExecutedEventArgs e)
		{
			Autodesk.Revit.UI.UIApplication uiApp = sender as Autodesk.Revit.UI.UIApplication;
			if (uiApp == null)
			{
				e.Cancel = true;
				return;
			}
			Autodesk.Revit.DB.Document document = uiApp.ActiveUIDocument.Document;
			if (document == null)
			{
				e.Cancel = true;
				return;
			}
			// With no task in progress, the handler returns and the command runs unchanged.
			bool taskInProgress = Autodesk.SteelConnectionsDB.Utils.SteelModelUtilities.IsAnyTaskInProgress(document, true);
			if (!taskInProgress)
				return;
			int commandId = Convert.ToInt32(e.CommandId.Id);
			// The numeric command id and the task flag go to StructuralCmdUtil, which decides
			// whether this command may run during the task; otherwise it is cancelled.
			if (Autodesk.Revit.DB.Steel.StructuralCmdUtil.CanExecuteCommand(document, commandId, taskInProgress))
				return;
			e.Cancel = true;
		}
	}
}
