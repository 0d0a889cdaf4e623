/*
 * Supplies the displayed text and the visibility of the substitution parameter's external button,
 * keyed by SharedParameterUtils.ParamGuid. GetStringRepresentation resolves an element's stored
 * GUID against the substitution data and falls back to the default text whenever a step fails.
 * ShouldBeListed shows the parameter only where substitution is enabled; for linked documents, it
 * must also be enabled on the active document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DatasmithRevitExporter;
using System;

namespace TwinmotionForRevit
{
	class SharedParameterProvider : IParamDefExternalButtonValueProvider
	{
		public static void Register()
		{
			ParamDefExternalButtonValueProviderRegistry.RegisterProvider(SharedParameterUtils.ParamGuid, new SharedParameterProvider());
		}

		public static void Unregister()
		{
			ParamDefExternalButtonValueProviderRegistry.UnregisterProvider(SharedParameterUtils.ParamGuid);
		}

		/// <summary>
		/// Any of these yields ParamDefault: substitution is disabled, no GUID is stored
		/// (Guid.Empty), no usable substitution data exists, or the GUID is absent from that data.
		/// Only a full match returns the substitution's name.
		/// </summary>
		public string GetStringRepresentation(Document doc, ElementId elemId, ElementId paramId)
		{
			if (!DatasmithExporterConfig.isSubstitutionEnabled(doc))
			{
				return SharedParameterUtils.ParamDefault;
			}

			Element elem = doc.GetElement(elemId);

			Guid guid = RenderingSubstitutionUtils.GetGuidFromFamilySymbol(elem);

			if (guid == Guid.Empty)
			{
				return SharedParameterUtils.ParamDefault;
			}

			// GetTMVersion is called with false here, whereas the button click in
			// SharedParameterProviderUI passes true.
			RenderingSubstitutionData RenderingSubstitutions = RenderingSubstitutionUtils.GetRenderingSubstitutionData(
				doc.Application,
				TwinmotionApplication.GetTMVersion(false));

			if (RenderingSubstitutions == null || !RenderingSubstitutions.HasSubstitutionData())
			{
				return SharedParameterUtils.ParamDefault;
			}

			RenderingSubstitutionObject substitution = RenderingSubstitutions.GetObjectFromGuid(guid);

			if (substitution == null)
			{
				return SharedParameterUtils.ParamDefault;
			}

			return substitution.Name;
		}

		public string GetParameterName(Document doc, ElementId paramID)
		{
			return SharedParameterUtils.ParamName;
		}

		/// <summary>
		/// A new GUID is generated on each call, so successive calls return different ids.
		/// </summary>
		public UpdaterId GetProviderId()
		{
			return new UpdaterId(TwinmotionApplication.ControlledRevitApp.ActiveAddInId, Guid.NewGuid());
		}

		public string GetProviderName()
		{
			return "SharedParameterProvider";
		}

		public bool ShouldBeListed(Document doc)
		{
			if (!doc.IsLinked)
			{
				return DatasmithExporterConfig.isSubstitutionEnabled(doc);
			}

			// Activate state for linked documents is checked against the active parent document.
			try
			{
				// Getting the UI application can throw Revit's ArgumentException. That case, like
				// having no active document, hides the parameter.
				UIApplication app = TwinmotionApplication.RevitApp.getUIApplication();
				Document activeDoc = app.ActiveUIDocument?.Document;
				return activeDoc != null ? DatasmithExporterConfig.isSubstitutionEnabled(activeDoc) && DatasmithExporterConfig.isSubstitutionEnabled(doc) : false;
			}
			catch(Autodesk.Revit.Exceptions.ArgumentException)
			{
				return false;
			}
		}
	}
}
