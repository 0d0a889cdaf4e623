/*
 * Handles clicks on the substitution parameter's button by opening a picker and writing the chosen
 * GUID back to the element's family symbol. The click is refused with a message when substitution
 * is off or the library data is missing. Register and Unregister bind this handler to
 * SharedParameterUtils.ParamGuid, alongside the value provider.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DatasmithRevitExporter;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;

namespace TwinmotionForRevit
{
	class SharedParameterProviderUI : IParamDefExternalButtonUIProvider
	{
		public static void Register()
		{
			ParamDefExternalButtonUIProviderRegistry.RegisterProvider(SharedParameterUtils.ParamGuid, new SharedParameterProviderUI());
		}

		public static void Unregister()
		{
			ParamDefExternalButtonUIProviderRegistry.UnregisterProvider(SharedParameterUtils.ParamGuid);
		}

		/// <summary>
		/// Returns true only when the dialog is confirmed and SetGuidInFamilySymbol reports
		/// success; cancelling leaves the element unchanged. Confirming after a clear writes
		/// Guid.Empty.
		/// </summary>
		public bool OnClickedButton(Document doc, ElementId elemId, ElementId paramId)
		{
			if (!DatasmithExporterConfig.isSubstitutionEnabled(doc))
			{
				TaskDialog.Show("Revit", TwinmotionResource.ErrorSubstitutionTurnedOff);
				return false;
			}

			RenderingSubstitutionData RenderingSubstitutions = RenderingSubstitutionUtils.GetRenderingSubstitutionData(
				doc.Application,
				TwinmotionApplication.GetTMVersion(true));

			if (RenderingSubstitutions == null || !RenderingSubstitutions.HasSubstitutionData())
			{ 
				TwinmotionTaskDialogs.ShowMissingTwinmotionLibrary(new UIApplication(doc.Application));
				return false;
			}

			// Load the virtual wraup panel assembly for lazy icons loading

			string ExeDir = Assembly.GetExecutingAssembly().Location;
			// The DLL is looked up next to this add-in's own assembly and loaded only if present,
			// before the dialog that uses it is created.
			string VirtPanelPath = Path.GetDirectoryName(ExeDir) + "\\VirtualizingWrapPanel.dll";

			if (File.Exists(VirtPanelPath))
			{
				Assembly.LoadFrom(VirtPanelPath);
			}

			Element elem = doc.GetElement(elemId);

			Guid currentGuid = RenderingSubstitutionUtils.GetGuidFromFamilySymbol(elem);

			SubstitutionViewModel vm = new SubstitutionViewModel(currentGuid, elem.Category.Id, RenderingSubstitutions);

			RenderingSubstitutionSelection dialog = new RenderingSubstitutionSelection(vm);

			// Setting the owner to Revit's main window handle ties the modal dialog to that
			// window.
			var helper = new WindowInteropHelper(dialog);

			UIDocument UiDoc = new UIDocument(doc);
			helper.Owner = UiDoc.Application.MainWindowHandle;

			if (!(bool)dialog.ShowDialog())
			{
				// canceled
				return false;
			}

			return RenderingSubstitutionUtils.SetGuidInFamilySymbol(elem, vm.SelectedItemGuid);
		}

		public UpdaterId GetProviderId()
		{
			return new UpdaterId(TwinmotionApplication.ControlledRevitApp.ActiveAddInId, Guid.NewGuid());
		}

		public string GetProviderName()
		{
			return "SharedParameterProvider";
		}
	}
}
