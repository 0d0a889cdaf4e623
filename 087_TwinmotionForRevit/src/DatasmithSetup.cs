/*
 * Starts the Datasmith exporter at most once per session and then keeps a direct link pointed at a
 * suitable 3D view of the active document. Initialize runs InitializeDatasmith; only if that
 * succeeds does it subscribe to view activation, document closing, save-as and idle events and
 * register an updater that fires when views are deleted. Startup calls Initialize only when the
 * startup option is set. The handlers all work on the static FDocument.ActiveDocument: view
 * activation and save-as re-point the link through SetActiveDirectLink, closing destroys it, and
 * idling drives FDirectLink. Shutdown stops the exporter and removes the view, closing and idle
 * subscriptions and the updater.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using DatasmithFacadeCSharp;
using DatasmithRevitExporter;
using DatasmithRevitExporter.Substitution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

namespace TwinmotionForRevit
{
	public class DatasmithSetup
	{
		/// <summary>
		/// Set at the start of the first Initialize call, whether or not initialization then
		/// succeeds. Shutdown uses it to decide whether there is anything to tear down.
		/// </summary>
		public static bool Initialized { get; private set; }

		public static void Initialize()
		{
			if (Initialized)
			{
				return;
			}

			// Marked before the attempt, so a failed attempt is never repeated by later calls, and
			// no handlers are attached for it.
			Initialized = true;
			if(InitializeDatasmith() == false)
			{
				return;
			}
			// Delegates are kept in static fields so that Shutdown can later remove the same
			// instances.
			ViewActivatedHandler = new EventHandler<ViewActivatedEventArgs>(OnViewActivated);
			TwinmotionApplication.RevitApp.ViewActivated += ViewActivatedHandler;

			DocumentClosingHandler = new EventHandler<DocumentClosingEventArgs>(OnDocumentClosing);
			TwinmotionApplication.ControlledRevitApp.DocumentClosing += DocumentClosingHandler;

			DocumentSavedAsHandler = new EventHandler<DocumentSavedAsEventArgs>(OnDocumentSavedAs);
			TwinmotionApplication.ControlledRevitApp.DocumentSavedAs += OnDocumentSavedAs;
			IdlingEventHandler = new EventHandler<IdlingEventArgs>(OnIdling);
			TwinmotionApplication.RevitApp.Idling += IdlingEventHandler;

			// The trigger fires only on deletions of elements in the Views category, which lets
			// the updater react when the synced 3D view is removed.
			ViewsUpdater = new ViewDeleteUpdater(TwinmotionApplication.ControlledRevitApp.ActiveAddInId);
			UpdaterRegistry.RegisterUpdater(ViewsUpdater);
			ElementCategoryFilter ViewFilter = new ElementCategoryFilter(BuiltInCategory.OST_Views);
			UpdaterRegistry.AddTrigger(ViewsUpdater.GetUpdaterId(), ViewFilter, Element.GetChangeTypeElementDeletion());
		}

		/// <summary>
		/// Walks the InnerException chain recursively and matches on message text. For example, a
		/// wrapper exception whose inner exception carries the DLL load message still returns true.
		/// </summary>
		private static bool HasDllCannotBeLoadedException(Exception ex)
		{
			bool hasError = ex.Message.Contains("Unable to load DLL 'DatasmithFacadeCSharp' or one of its dependencies");

			if (hasError)
			{
				return true;
			}

			if (ex.InnerException != null)
			{
				return HasDllCannotBeLoadedException(ex.InnerException);
			}

			return false;
		}
		/// <summary>
		/// Returns false when the engine directory is missing, when the exporter reports failure,
		/// or when any exception is thrown. Only a DLL load failure found somewhere in the
		/// exception chain shows a dialog to the user.
		/// </summary>
		private static bool InitializeDatasmith()
		{
			TwinmotionApplication.WriteInitializationComment("Initializing Datasmith");
			try
			{
				string RevitEngineDir = DatasmithExporterConfig.GetRevitEngineDirLocation();
				if (string.IsNullOrEmpty(RevitEngineDir))
				{
					TwinmotionApplication.WriteInitializationComment("InitializeDatasmith: Failed to get Revit Engine directory location");
					return false;
				}

				// The GPU check is evaluated here and its result is passed along; a false result
				// does not prevent this call from being made.
				bool bSuccessfullyInitialized = DatasmithRevitApplication.InitializeDatasmith(
					DatasmithExporterConfig.HasValidGPUDriver(),
					RevitEngineDir);

				if (!bSuccessfullyInitialized)
				{
					TwinmotionApplication.WriteInitializationComment("InitializeDatasmith: Datasmith DirectLink initialization failed");
					return false;
				}
			}
			catch (Exception ex)
			{
				TwinmotionApplication.WriteInitializationComment($"Exception during Datasmith initialization - {ex.Message}");
				if (HasDllCannotBeLoadedException(ex))
				{
					TwinmotionTaskDialogs.ShowDatasmithDllCannotBeLoaded();
				}
				return false;
			}

			TwinmotionApplication.WriteInitializationComment("Initialized successfully.");
			return true;
		}
		
		public static void Startup()
		{
			if (!DatasmithExporterConfig.EnableDatasmithInitializationOnStartup)
			{
				return;
			}

			TwinmotionApplication.WriteInitializationComment(
				"Initializing Datasmith on startup (EnableDatasmithInitializationOnStartup is set).");

			Initialize();
		}

		/// <summary>
		/// Returns immediately when Initialize has never run.
		/// </summary>
		public static void Shutdown(UIControlledApplication application)
		{
			if (!Initialized)
			{
				return;
			}

			DatasmithRevitApplication.Shutdown();

			application.ViewActivated -= ViewActivatedHandler;
			application.ControlledApplication.DocumentClosing -= DocumentClosingHandler;
			application.Idling -= IdlingEventHandler;
			// ViewsUpdater stays null when InitializeDatasmith failed, because Initialize returned
			// before creating it; so it is unregistered only when present.
			if (ViewsUpdater != null)
			{
				UpdaterRegistry.UnregisterUpdater(ViewsUpdater.GetUpdaterId());
			}
			ViewsUpdater = null;
			DocumentClosingHandler = null;
		}
		/// <summary>
		/// Returns the document's active view when that view is 3D. Otherwise it collects the 3D
		/// views, drops templates and views that cannot be printed, and returns the one named {3D},
		/// or else the first remaining view. Returns null when none remain.
		/// </summary>
		public static View3D GetOneView3D(Document document)
		{
			if (document.ActiveView is View3D ActiveView3D)
			{
				return ActiveView3D;
			}

			List<View3D> View3ds = new FilteredElementCollector(FDocument.ActiveDocument.RevitDoc)
				.OfClass(typeof(View3D))
				.Cast<View3D>()
				.ToList();

			View3ds.RemoveAll(view => view.IsTemplate || !view.CanBePrinted);

			return View3ds.FirstOrDefault(view => view.Name == "{3D}") ?? View3ds.FirstOrDefault();
		}

		/// <summary>
		/// Family documents are ignored. Otherwise the document becomes FDocument's active document
		/// before a view is chosen, and the link is rebuilt only when the chosen view differs from
		/// the one it already syncs, so reactivating the same view does nothing.
		/// </summary>
		public static void SetActiveDirectLink(Document document)
		{
			if (document.IsFamilyDocument)
			{
				TwinmotionApplication.WriteVerboseComment("SetActiveDirectLink: Skipping family document");
				return;
			}
			FDocument.SetActiveDocument(document);
			View3D OneView3D = GetOneView3D(document);
			if(OneView3D == null)
			{
				TwinmotionApplication.WriteWarningComment("SetActiveDirectLink: Could not set up direct link - no 3d view found.");
				return;
			}

			// With no active link instance the comparison is false, so a new instance is set up.
			if (FDocument.ActiveDocument.ActiveDirectLinkInstance?.SyncViewId == OneView3D.Id)
			{
				return;
			}

			TwinmotionApplication.WriteVerboseComment($"Setting up direct link for '{OneView3D.Name}' '{OneView3D.Id}'");
			FDocument.ActiveDocument.SetActiveDirectLinkInstance(OneView3D);
		}

		private static void OnViewActivated(object sender, ViewActivatedEventArgs e)
		{
			SetActiveDirectLink(e.Document);
		}

		private static void OnDocumentClosing(object sender, DocumentClosingEventArgs e)
		{
			TwinmotionApplication.WriteVerboseComment("Document closing destroying direct link.");
			FDocument.Destroy(e.Document);
		}

		private static void OnDocumentSavedAs(object sender, DocumentSavedAsEventArgs e)
		{
			TwinmotionApplication.WriteVerboseComment("Document saved as. Cleaning direct link instances.");
			// Disable all direct link instances for saving. For some reason the 3D view is still sending an deleting event.
			if (FDocument.ActiveDocument.DirectLinkInstances.Count != 0)
			{ 
				// Disabling and clearing happen only when instances exist; SetActiveDirectLink
				// below then sets up a link for the document under its new name.
				FDocument.ActiveDocument.DisableActiveDirectInstance();
				FDocument.ActiveDocument.DirectLinkInstances.Clear();
			}
			SetActiveDirectLink(e.Document);
		}

		/// <summary>
		/// Idle work is forwarded only when the sender is a UIApplication with an open document, so
		/// FDirectLink is not ticked when no document is open.
		/// </summary>
		private static void OnIdling(object Sender, IdlingEventArgs Args)
		{
			if (Sender is UIApplication UIApp && UIApp.ActiveUIDocument?.Document != null)
			{
				FDirectLink.OnApplicationIdle();
			}
		}

		/// <summary>
		/// Stored handler references let Shutdown unsubscribe the exact delegates that Initialize
		/// added.
		/// </summary>
		private static EventHandler<ViewActivatedEventArgs> ViewActivatedHandler;
		private static EventHandler<DocumentClosingEventArgs> DocumentClosingHandler;
		private static EventHandler<DocumentSavedAsEventArgs> DocumentSavedAsHandler;
		private static EventHandler<IdlingEventArgs> IdlingEventHandler;

		static ViewDeleteUpdater ViewsUpdater;
	}
}
