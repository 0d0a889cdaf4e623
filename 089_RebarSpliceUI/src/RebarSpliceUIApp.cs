/*
 * Binds this add-in's handlers to three built-in Revit rebar commands at startup, so they run
 * instead of the default command: two open editing dialogs and one hands off to the splice line
 * editor. Both edit handlers read a bar type id kept by a rebar type utility class, clear it, then
 * open a modal dialog for that bar type. Only the crank dialog runs inside a transaction, which
 * the dialog's result commits or rolls back.
 */
using System;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using RebarSpliceUI.Dialog;

namespace RebarSpliceUI
{
	public class RebarSpliceUIApp : IExternalApplication
	{
		public Result OnShutdown(UIControlledApplication application)
		{
			return Result.Succeeded;
		}


		public Result OnStartup(UIControlledApplication application)
		{
			// Commands are looked up by their internal name; each binding's Executed handler runs
			// when the user invokes that command.
			RevitCommandId rcIdEditSpliceLengths = RevitCommandId.LookupCommandId("ID_REBAR_EDIT_SPLICE_LENGTHS");

			AddInCommandBinding bindingEditSpliceLengths = application.CreateAddInCommandBinding(rcIdEditSpliceLengths);
			bindingEditSpliceLengths.Executed += new EventHandler<Autodesk.Revit.UI.Events.ExecutedEventArgs>(editSpliceLengthsEvent);


			RevitCommandId rcIdDrawSpliceLines = RevitCommandId.LookupCommandId("ID_SPLICE_REBAR_DRAW_LINES");

			AddInCommandBinding bindingDrawSpliceLines = application.CreateAddInCommandBinding(rcIdDrawSpliceLines);
			bindingDrawSpliceLines.Executed += new EventHandler<Autodesk.Revit.UI.Events.ExecutedEventArgs>(drawSpliceLinesEvent);

			RevitCommandId rcIdEditCrankLengths = RevitCommandId.LookupCommandId("ID_REBAR_EDIT_CRANK");

			AddInCommandBinding bindingEditCrankLengths = application.CreateAddInCommandBinding(rcIdEditCrankLengths);
			bindingEditCrankLengths.Executed += new EventHandler<Autodesk.Revit.UI.Events.ExecutedEventArgs>(editCrankLengthsEvent);

			return Result.Succeeded;
		}

	    private void editSpliceLengthsEvent(
			Object sender,
			Autodesk.Revit.UI.Events.ExecutedEventArgs arg)
		{
			// The id is cleared before the null check, so it is reset even when it names no bar
			// type.
			RebarBarType rebarBarToEdit = arg.ActiveDocument.GetElement(RebarSpliceTypeUtils.GetEditedBarTypeId()) as RebarBarType;

			// Clear SplicesEditedBarTypeId.
			RebarSpliceTypeUtils.SetEditedBarTypeId(ElementId.InvalidElementId);
			if (rebarBarToEdit == null)
				return;

			// No transaction is opened here, unlike the crank handler.
			SpliceTypesViewModel splicetypesViewModel = new SpliceTypesViewModel(arg.ActiveDocument, rebarBarToEdit);
			SpliceTypesDlg spliceTypesDlg = new SpliceTypesDlg(splicetypesViewModel, arg.ActiveDocument, rebarBarToEdit);
			spliceTypesDlg.ShowDialog();
		}


		private void editCrankLengthsEvent(
			Object sender,
			Autodesk.Revit.UI.Events.ExecutedEventArgs arg)
		{
			RebarBarType rebarBarToEdit = arg.ActiveDocument.GetElement(RebarCrankTypeUtils.GetEditedBarTypeId()) as RebarBarType;

			// Clear CrankEditedBarTypeId.
			RebarCrankTypeUtils.SetEditedBarTypeId(ElementId.InvalidElementId);
			if (rebarBarToEdit == null)
				return;

			// The transaction stays open for the whole modal dialog, so every change the dialog
			// makes to the bar type is kept only when DialogResult is true; any other close rolls
			// all of them back.
			using (Transaction transEditCrankType = new Transaction(arg.ActiveDocument, Properties.Resources.StringSetCrankTypeDataTransaction))
			{
				transEditCrankType.Start();
				RebarSpliceUtils.DisableShowButtonForErrors(transEditCrankType);

				CrankTypesViewModel crankTypesViewModel = new CrankTypesViewModel(arg.ActiveDocument, rebarBarToEdit);
				CrankTypesDlg crankTypesDlg = new CrankTypesDlg(crankTypesViewModel, arg.ActiveDocument, rebarBarToEdit);
				crankTypesDlg.ShowDialog();
				{
					if (crankTypesDlg.DialogResult == true)
						transEditCrankType.Commit();
					else
						transEditCrankType.RollBack();
				}
			}
		}

		private void drawSpliceLinesEvent(
			Object sender,
			Autodesk.Revit.UI.Events.ExecutedEventArgs arg)
		{
			// Hands the active document to the splice line editor and returns without a dialog or
			// transaction.
			RebarSpliceUtils.SetDrawSpliceLinesAsCurrentEditor(arg.ActiveDocument);
		}
	}
}
