/*
 * Acts as the external resource server for cloud-hosted models. Static event handlers register one
 * shared instance with the built-in external resource service when a cloud document, or no
 * document yet, is involved, and remove it when a non-cloud document is opened or saved as. The
 * registered instance routes resource queries and loads to a helper chosen by resource type.
 * Helper exceptions caught in the routing methods are stored in a shared list, which
 * GetAndClearAllExceptions hands out and clears. The document passed to Register is kept in
 * CurrentDocument.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExternalService;
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement.Link
{
	internal class A360ResourceServer : IExternalResourceServerInternal, IExternalResourceServer, IExternalServer, IA360ResourceServer
	{
		/// <summary>
		/// Fixed identity used to look up, test and remove the single registered instance in the
		/// external resource service; GetServerId reports the same value.
		/// </summary>
		internal static Guid ServerId = new Guid("D2C3617D-7A16-45BC-B395-44897852F485");

		private int Version { get; set; } = 0;

		/// <summary>
		/// Maps each resource type to the helper that serves it; filled in the constructor and read
		/// by every routing method.
		/// </summary>
		private Dictionary<ExternalResourceType, IA360ResourceServerHelper> _implementationsByResourceType;

		internal const string ServerNameReal = "Autodesk Docs";

		private Document _document;

		/// <summary>
		/// Name reported by GetName and GetShortName; outside the debug setting it differs from
		/// ServerNameReal only by a non-breaking space between the words.
		/// </summary>
		internal String ServerNameInternal = Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("EnableSpecialNameForC4RServer") ? "SpecialServerNameC4RServerVeryLong" : "Autodesk\u00A0Docs";

		internal const string VendorId = "JALRANIX";

		/// <summary>
		/// Exceptions caught from helpers accumulate here across calls until
		/// GetAndClearAllExceptions drains them.
		/// </summary>
		private List<Exception> _exceptionsFromHelpers;

		/// <summary>
		/// Holds the document from the last Register call; it is null when registration came from
		/// the opening or closing events.
		/// </summary>
		internal Document CurrentDocument 
		{ 
			get 
			{
				return _document;
			} 
			set 
			{
				_document = value;
			} 
		}

		public A360ResourceServer(CloudResourceManager cloudResourceManager, ISynchronousManagementClientAccess synchronousManagementClientAccess)
		{
			_implementationsByResourceType = new Dictionary<ExternalResourceType, IA360ResourceServerHelper>();
			// Only the linked-model helper is added, so every other resource type finds no helper
			// and is reported unsupported.
			_implementationsByResourceType[ExternalResourceTypes.BuiltInExternalResourceTypes.RevitLink] = new A360ResourceServerLinkedModelHelper(this, cloudResourceManager, synchronousManagementClientAccess);
			_exceptionsFromHelpers = new List<Exception>();
		}

		/// <summary>
		/// Opening and closing register with a null document, so the server stays available before
		/// any document is known; the opened and saved-as events decide registration from the
		/// document's cloud status.
		/// </summary>
		internal static void InitializeA360ResourceServer(Autodesk.Revit.ApplicationServices.Application revitApp)
		{
			revitApp.DocumentOpening += (sender, e) =>
			{
				ManageA360ResourceServerRegistration(revitApp, null);
			};			
			revitApp.DocumentSavedAs += (sender, e) =>
			{
				_ = ManageA360ResourceServerRegistration(revitApp, e.Document);
				// Cloud-based links in the saved-as document are unloaded after registration has
				// been updated for that document.
				A360ResourceServerLinkedModelHelper.UnloadCloudBasedLinks(e.Document);
			};
			revitApp.DocumentOpened += (sender, e) =>
			{
				// Analytics data is cleared before registration is re-evaluated for the newly
				// opened document.
				C4R.Skyscraper.ClearAnalyticsData();
				_ = ManageA360ResourceServerRegistration(revitApp, e.Document);
			};
			revitApp.DocumentClosing += (sender, e) =>
			{
				ManageA360ResourceServerRegistration(revitApp, null);
			};	
		}

		/// <summary>
		/// Register the A360 ResourceServer if the document is cloud, or unregister if it is non-cloud.
		/// </summary>
		/// <param name="revitApp">Revit application</param>
		/// <param name="doc">DB.Document to be verified</param>
		/// <returns>True if the doc with cloud path and the server are registered successfully; otherwise, false.</returns>
		internal static bool ManageA360ResourceServerRegistration(Autodesk.Revit.ApplicationServices.Application revitApp, Document doc)
		{
			bool isSuccess;
			// A null document counts as cloud: the DocumentClosing handler passes null, so the
			// server is registered or kept rather than removed, and true is returned.
			if (doc == null || doc.IsModelInCloud)
			{
				Register(revitApp, doc);
				isSuccess = true;
			}
			else
			{
				Unregister();
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Returns null when no helper was added for the type, so callers check for null before
		/// calling into the result.
		/// </summary>
		private IA360ResourceServerHelper GetServerImpl(ExternalResourceType resourceType)
		{
			IA360ResourceServerHelper implementation;
			if (_implementationsByResourceType.TryGetValue(resourceType, out implementation))
			{
				return implementation; 
			}
			return null;
		}

		// Set up and tear down functions will be only for App Server instance of this class.
		private void SetUp()
		{
			// Runs each helper's SetUp; Register calls this on every invocation, including when
			// the server was already registered.
			if (_implementationsByResourceType != null)
			{
				var values = _implementationsByResourceType.Values;
				foreach (var helper in values)
				{
					helper.SetUp();
				}
			}
		}

		private void TearDown()
		{
			// Counterpart of SetUp, called by Unregister before the server is removed from the
			// service.
			if (_implementationsByResourceType != null)
			{
				var values = _implementationsByResourceType.Values;
				foreach (var helper in values)
				{
					helper.TearDown();
				}
			}
		}

		private static void Register(Autodesk.Revit.ApplicationServices.Application revitApp, Document doc)
		{
			ExternalServiceId id = Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.ExternalResourceService;
			ExternalService service = Autodesk.Revit.DB.ExternalService.ExternalServiceRegistry.GetService(id);

			// The server is created only when the id is not yet registered, so repeated events
			// reuse one instance and its collected exceptions.
			if (false == service.IsRegisteredServerId(ServerId))
			{
				CloudResourceManager cloudResourceManager = revitApp.CreateInstanceWithExtendedApiServices<CloudResourceManager>();
				ISynchronousManagementClientAccess synchronousManagementClientAccess = revitApp.GetExtendedApiService<ISynchronousManagementClientAccess>();

				service.AddServer(new A360ResourceServer(cloudResourceManager, synchronousManagementClientAccess));
			}

			// The instance is fetched back from the service so that a new and an existing
			// registration alike receive the current document and run SetUp.
			A360ResourceServer aServer = service.GetServer(ServerId) as A360ResourceServer;

			if (aServer != null)
			{
				aServer.CurrentDocument = doc;
				aServer.SetUp();
			}
		}

		private static void Unregister()
		{
			ExternalServiceId id = Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.ExternalResourceService;
			ExternalService service = Autodesk.Revit.DB.ExternalService.ExternalServiceRegistry.GetService(id);
			A360ResourceServer aServer = service.GetServer(ServerId) as A360ResourceServer;

			if (aServer != null)
			{
				// Helpers are torn down while the instance is still obtainable from the service;
				// removal is then guarded by IsRegisteredServerId, so it is skipped when nothing
				// is registered.
				aServer.TearDown();
			}
			if (service.IsRegisteredServerId(ServerId))
			{
				service.RemoveServer(ServerId);
			}
		}

		/// <summary>
		/// Core plumbing interface 
		/// </summary>
		public ResourceVersionStatus GetResourceVersionStatus(ExternalResourceReference err)
		{
			// Every reference is reported current, whatever it points to.
			return ResourceVersionStatus.Current;
		}
		

        public bool AreSameResources(IDictionary<string, string> referenceInformation1, IDictionary<string, string> referenceInformation2)
        {
            bool retVal = true;

			// Equal counts plus every key of the first map present in the second with an equal
			// value means a match; for example {a:1,b:2} and {b:2,a:1} match, while {a:1} against
			// {a:2} or {b:1} does not.
			if (referenceInformation1.Count != referenceInformation2.Count)
			{
				return false;
			}

			foreach (var referenceKey in referenceInformation1.Keys)
			{
				// String inequality here is ordinal and case-sensitive, and the loop stops at the
				// first mismatch.
				if (!referenceInformation2.ContainsKey(referenceKey) || referenceInformation1[referenceKey] != referenceInformation2[referenceKey])
                {
					retVal = false;
					break;
                }
			}
            return retVal;
        }
		

		/// <summary>
		/// IExternalResourceServer member. Retrieves the corresponding path for a saved ExternalResourceReference.
		/// </summary>
		/// <param name="err">Resource reference to look up. </param>
		/// <param name="savedPath">Path where the resource was stored when the project was saved.</param>
		/// <returns>Path to a resource.</returns>
		public string GetInSessionPath(ExternalResourceReference err, string savedPath)
		{
			// The first helper that accepts the reference as well formed supplies the path; a
			// helper that throws is recorded and the search moves on to the next one.
			foreach (var helper in _implementationsByResourceType.Values)
			{
				// IA360ResourceServerHelpers are not allowed to throw exceptions.
				try
				{
					if (helper.IsResourceWellFormed(err))
					{
						return helper.GetInSessionPath(err, savedPath);
					}
				}
				catch (Exception e)
				{
					_exceptionsFromHelpers.Add(e);
				}
			}
			// When no helper answers, the saved path is returned unchanged.
			return savedPath;
		}

		public bool SupportsExternalResourceType(ExternalResourceType resourceType)
		{
			// A type is supported only when a helper exists for it and that helper also agrees.
			return GetServerImpl(resourceType) != null && GetServerImpl(resourceType).SupportsExternalResourceType(resourceType);
		}

        public void GetTypeSpecificServerOperations(ExternalResourceServerExtensions extensions)
        {
	        // no-op
        }

        public void LoadResource(Guid loadRequestId, ExternalResourceType resourceType, ExternalResourceReference desiredResource, ExternalResourceLoadContext loadContext, ExternalResourceLoadContent loadResults)
        {
			try
			{
				// Without a helper for the type, the call returns and loadResults is left
				// untouched.
				if (GetServerImpl(resourceType) != null)
				{
					GetServerImpl(resourceType).LoadResource(loadRequestId, resourceType, desiredResource, loadContext, loadResults);
				}
			}
			catch (Exception e)
			{
				_exceptionsFromHelpers.Add(e);
				// A throwing helper is recorded and the load is marked failed, so the caller sees
				// a failed load instead of an exception.
				loadResults.LoadStatus = Autodesk.Revit.DB.ExternalResourceLoadStatus.Failure;
			}
		}

		public void SetupBrowserData(ExternalResourceBrowserData browseData)
		{
			// This is the only ExternalResourceMatchOptions method we use, and we can get away with it because we only provide a single
			// server per resource type.  If we were to split A360ResourceServer into multiple ResourceServer implementations, this would
			// stop working correctly.
			ExternalResourceMatchOptions matchOptions = browseData.GetMatchOptions();
			// The helper is chosen by the resource type taken from the browse data's match
			// options.
			ExternalResourceType resourceType = matchOptions.ResourceType;

			// IA360ResourceServerHelpers are not allowed to throw exceptions.
			try
			{
				if (GetServerImpl(resourceType) != null)
				{
					GetServerImpl(resourceType).SetupBrowserData(browseData);
				}
			}
			catch (Exception e)
			{
				_exceptionsFromHelpers.Add(e);
			}
		}

        public bool IsResourceWellFormed(ExternalResourceReference extRef)
        {
			// Returns true as soon as any helper accepts the reference; false when none does.
			foreach (var helper in _implementationsByResourceType.Values)
			{
				if (helper.IsResourceWellFormed(extRef))
				{
					return true;
				}
			}
			return false;
        }

		public Guid GetServerId()
		{
			return ServerId;
		}

		public Autodesk.Revit.DB.ExternalService.ExternalServiceId GetServiceId()
		{
			return Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.ExternalResourceService;
		}

		public string GetVendorId()
		{
			return VendorId;
		}

		public string GetDescription()
		{
			return "This server is the Autodesk Docs Resource Server.";
		}

		public string GetIconPath()
		{
			// The icon path is built beside the assembly that defines this class, e.g. an assembly
			// in C:\Addins gives C:\Addins\CollaborateDB.ico.
			var dllDir = Path.GetDirectoryName(this.GetType().Assembly.Location);
			return Path.Combine(dllDir, "CollaborateDB.ico");
		}

        public bool HasResource(ExternalResourceReference extRef)
        {
			// Every reference is reported as present, with no lookup.
			return true;
        }

        public string GetShortName()
		{
			return GetName();
		}

		public string GetName()
		{
			return ServerNameInternal;
		}
		
		public virtual string GetInformationLink()
		{
			return "http://www.vendor.example";
		}

		public IEnumerable<Exception> GetAndClearAllExceptions()
		{
			// The stored exceptions are copied into a new list before clearing, so the returned
			// sequence is unaffected by the clear and by later additions.
			List<Exception> exceptions = new List<Exception>();
			exceptions.AddRange(_exceptionsFromHelpers);
			_exceptionsFromHelpers.Clear();
			return exceptions;
		}

		/// <summary>
		/// This method determines whether this server can handle the resource specified.
		/// </summary>
		public bool CanHandleModelPath(ModelPath modelPath, ExternalResourceType resourceType, bool isForFileOpen)
		{
			// Non-cloud paths are rejected first; cloud paths are accepted only for resource types
			// that a helper supports.
			if (!modelPath.CloudPath)
			{
				return false;
			}

			return SupportsExternalResourceType(resourceType);
		}

		public ExternalResourceReference GetExternalResourceReferenceFromModelPath(ModelPath modelPath, ExternalResourceType resourceType)
		{
			ExternalResourceReference extRef = null;
			// Returns null when the path cannot be handled; otherwise the helper for the type
			// builds the reference.
			if (!CanHandleModelPath(modelPath, resourceType, false) )
			{
				return null;
			}


			if (GetServerImpl(resourceType) != null)
			{
				return GetServerImpl(resourceType).GetExternalResourceReferenceFromModelPath(modelPath, resourceType);
			}
			
			return extRef;
		}

		public bool HasCustomServerNameForSessionPath()
		{
			return true;
		}

		public bool RootBelongsToServer(string rootName)
		{

            // Exact, ordinal match against ServerNameReal, which contains an ordinary space, not
            // the non-breaking space in ServerNameInternal.
            return System.String.Equals(rootName, ServerNameReal);
		}

		// Not a batch system, so no load grouping.
		public bool SupportBatchLoad()
		{
			return false;
		}

		/// <summary>
		/// This method is required by the server interface; journal paths are not translated by this server.
		/// </summary>
		/// <param name="journalPath">Path supplied in journal (jrn) for Autodesk Docs application.</param>
		/// <returns>Always an empty string.</returns>
		public string GetFullPathFromJournalPath(string journalPath)
		{
			return string.Empty;
		}

		public bool ResourceNeedsUpdateForWorksharing(ExternalResourceReference extRef)
		{
			return false;
		}

        public bool IsHiddenInUI()
        {
            return false;
        }

        public string GetCacheRoot()
		{
			return string.Empty;
		}

		public void PreProcessResources(IList<ExternalResourceLoadData> loadData)
		{
		}

        /// <summary>
        /// No updated data is produced for worksharing, consistent with
        /// ResourceNeedsUpdateForWorksharing reporting false for every reference.
        /// </summary>
        public ExternalResourceReferenceUpdatedDataForWorksharing GetUpdatedResourceDataForWorksharing(ExternalResourceReference reference)
        {
			return null;
        }
    }
}
