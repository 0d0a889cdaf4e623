/*
 * Holds the identity of the substitution shared parameter and manages its lifetime. Startup and
 * Shutdown register and remove its value provider and UI provider together.
 * CreateSubstituitionParameter binds the parameter as a type parameter to each model category in
 * the active document that accepts bound parameters.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using DatasmithRevitExporter;
using System;

namespace TwinmotionForRevit
{
	class SharedParameterUtils
	{
		/// <summary>
		/// This fixed GUID ties the parameter definition to both providers; it must stay the same
		/// across Register, Unregister and the definition created below.
		/// </summary>
		internal static readonly Guid ParamGuid = new Guid("A349D65E-E07E-4959-9CFD-CE3AB4245AA4");
		internal static string ParamDefault { get => TwinmotionResource.ParameterDefaultValue; }
		internal static string ParamName { get => TwinmotionResource.ParameterName; }

		public static void Startup()
		{
			SharedParameterProvider.Register();
			SharedParameterProviderUI.Register();
		}

		public static void Shutdown()
		{
			SharedParameterProvider.Unregister();
			SharedParameterProviderUI.Unregister();
		}

		/// <summary>
		/// Does nothing when substitution is disabled, when the transaction fails to start, or when
		/// a binding already exists. In that last case the transaction is disposed without Commit,
		/// so nothing is saved.
		/// </summary>
		public static void CreateSubstituitionParameter(Autodesk.Revit.UI.UIApplication uiApplication)
		{
			if (!DatasmithExporterConfig.isSubstitutionEnabled(uiApplication.ActiveUIDocument.Document))
			{
				return;
			}

			Application app = uiApplication.Application;
			Document doc = uiApplication.ActiveUIDocument.Document;
			using (Autodesk.Revit.DB.Transaction createParamTransaction = new Transaction(doc))
			{
				if (createParamTransaction.Start(TwinmotionResource.TransactionCreateSubstitutionParameter) != TransactionStatus.Started)
				{
					return;
				}

				ExternalDefinitionCreationOptions options = new ExternalDefinitionCreationOptions(ParamName, SpecTypeIdInternal.ExternalButton);
				options.GUID = ParamGuid;

				ExternalDefinition extDef = ExternalDefinition.Create(options);
				// Looking up the binding by definition detects an existing parameter, so repeated
				// calls add nothing.
				Binding binding = doc.ParameterBindings[extDef];
				if (binding != null)
				{
					// Parameter already exists
					return;
				}

				CategorySet mySet = app.Create.NewCategorySet();

				var filteredCategories = doc.Settings.Categories;
				CategoryNameMapIterator nameMapIter = filteredCategories.ForwardIterator();
				
				// Filter to BIM categories
				while (nameMapIter.MoveNext())
				{
					Category cat = nameMapIter.Current as Category;
					// Only model categories that allow bound parameters are kept; all other
					// categories are skipped.
					if (cat.CategoryType == CategoryType.Model && cat.AllowsBoundParameters)
					{
						mySet.Insert(cat);
					}
				}

				// A type binding stores the value on family types, grouped under Visualization.
				binding = app.Create.NewTypeBinding(mySet);
				doc.ParameterBindings.Insert(extDef, binding, GroupTypeId.Visualization);

				createParamTransaction.Commit();
			}
		}
	}
}
