using Autodesk.CoordinationModelDB;
using LightboxCore;
using LightboxCore.IMP;
using LightboxCore.Model;
using LightboxCore.Repository;
using LightboxDB;
using LightboxUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.LightboxDB;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.LightboxUI
{
	/// <summary>
	/// Lightbox Changes modeless UI manager
	/// </summary>
	internal class ChangesModelessUI : IModelessUI
	{
		#region Revit Execution management members
		/// <summary>
		/// Current active UI application
		/// </summary>
		private Autodesk.Revit.UI.UIApplication m_RevitUIApp;

		/// <summary>
		/// Modeless Revit Access ID
		/// </summary>
		private System.Guid m_ModelessID = System.Guid.Empty;
		/// <summary>
		/// The BIM 360 External Data Type Server
		/// </summary>
		private BIM360ExternalDataTypeServer m_BIM360EDTserver;
		/// <summary>
		/// Current list of Changes requests
		/// </summary>
		private List<ChangesRequest> m_Requests;

		/// <summary>
		/// Current modeless Changes collected data, that must be used as temporary data while executing changes related requests
		/// (this data is not cached)
		/// </summary>
		public ExternalModelChangesDataCollector CurrentChangesDataCollector { get; private set; }
		#endregion

		/// <summary>
		/// Lightbox current Revit document current data
		/// </summary>
		public RevitDocData CurrentDocData { get; private set; }

		/// <summary>
		/// Reference for selected local element
		/// </summary>
		private Autodesk.Revit.DB.Reference m_selectedLocalElement;

		/// <summary>
		/// Reference for selected cloud reference
		/// </summary>
		private Autodesk.Revit.DB.Reference m_selectedCloudReference;

		/// <summary>
		/// Valid constructor used always.
		/// </summary>
		public ChangesModelessUI(UIApplication uiApp)
		{
			m_RevitUIApp = uiApp;
			// Get BIM360 server instance
			m_BIM360EDTserver = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer();
			m_Requests = new List<ChangesRequest>();

			var doc = uiApp?.ActiveUIDocument?.Document;
			CurrentDocData = GetOrCreateCurrentDocData(doc);
		}

		/// <summary>
		/// Retrieve the Lightbox Revit document current data
		/// </summary>
		/// <param name="doc">Revit document object</param>
		/// <returns>Lightbox Revit document corresponding  data</returns>
		public RevitDocData GetOrCreateCurrentDocData(Document doc)
		{
			if(null != doc && doc.IsValidObject)
			{
				if(null == CurrentDocData || null == CurrentDocData.RevitDocument ||
					!CurrentDocData.RevitDocument.IsValidObject || !CurrentDocData.RevitDocument.Equals(doc))
				{
					// A new RevitDocData is built whenever the cached one is missing, invalid or
					// for another document, so stale cloud model fields never carry over between
					// documents.
					CurrentDocData = new RevitDocData();
					CurrentDocData.RevitDocument = doc;
					CurrentDocData.CloudModelViewReferencesNo = GetNumberOfCloudReferencesInDoc(doc);
				}
				return CurrentDocData;
			}
			// Null signals a missing or invalid document; callers check for it before touching the
			// data.
			return null;
		}

		/// <summary>
		/// Perform updates when selection changes in Revit active document. It's triggered by OnSelectionChanged event in Revit.
		/// </summary>
		public void SelectionChanged()
		{
			// Selection events only act when the manager reports this UI as the one currently
			// executing.
			if (ModelessUIManager.Instance().GetCurrentExecutingUI().Equals(m_ModelessID))
			{
				var doc = m_RevitUIApp?.ActiveUIDocument?.Document;
				DockablePaneHelper.GetInstance().ShowDuringCheckForChanges(false);
				UpdateCurrentDataAndPalette(doc);
			}
		}

		/// <summary>
		/// Perform updates when the re-entrance is granted
		/// </summary>
		public void AccessGranted()
		{
			if (!ModelessUIManager.Instance().GetCurrentExecutingUI().Equals(m_ModelessID))
			{
				return;
			}
			// The queue is left untouched while a journal plays, so pending requests stay queued
			// until a later access is granted.
			if (m_RevitUIApp.Application.IsJournalPlaying())
			{
				// Do not trigger any changes analysis when a journal is playing in Revit
				return;
			}
			ExecuteAllRequests();
		}

		/// <summary>
		/// Execute all Changes pending requests
		/// </summary>
		public void ExecuteAllRequests()
		{
			if (null != m_Requests)
			{
				var executedRequests = new List<ChangesRequest>();
				// Snapshot the queue and clear it before running anything, so a request queued
				// while this loop runs (for example the clear/display pair from a graphics update)
				// lands in a fresh list for the next access instead of changing the list being
				// enumerated.
				executedRequests.AddRange(m_Requests);
				m_Requests.Clear();
				foreach (var request in executedRequests)
				{
					try
					{
						switch (request.RequestType)
						{
							case ChangesRequest.Type.kDisplayTempGraphics:
								{
									// Display is skipped unless the queued data still refers to
									// the same document and link instance as the current
									// collector, so a display request queued before a newer update
									// cannot highlight a stale link.
									if(null != CurrentChangesDataCollector &&
										null != request.ChangesData &&
										null != CurrentChangesDataCollector.RevitDocument && null != request.ChangesData.RevitDocument &&
										CurrentChangesDataCollector.RevitDocument.Equals(request.ChangesData.RevitDocument) &&
										request.ChangesData.ExternalLinkInstanceRvtElementId == CurrentChangesDataCollector.ExternalLinkInstanceRvtElementId)
									{
										// The current collector is highlighted rather than
										// request.ChangesData, so the newest collected data is
										// drawn even when the queued snapshot is older.
										HighlightChangedAssociatedObjects(CurrentChangesDataCollector);
									}
									break;
								}
							case ChangesRequest.Type.kClearTempGraphics:
								{
									// Clear uses the data captured when the request was queued,
									// because by now the current collector may already point at a
									// different link whose highlights must not be reset.
									ResetAllHighlightedObjects(request.ChangesData);
									break;
								}
							case ChangesRequest.Type.kApplyRules:
								{
									ExecuteRulesOnChangesForSelectedRvtElement(request.ChangesData?.RevitDocument);
									break;
								}
							case ChangesRequest.Type.kIgnoreChanges:
								{
									IgnoreCurrentChangesForSelectedRvtElement(request.ChangesData?.RevitDocument);
									break;
								}
						}
					}
					catch(Exception e)
					{
						Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(e.Message, "Dana Reyes", "2021/07/26");
					}
				}
			}
		}

		/// <summary>
		/// Perform updates when the changes calculation is finished
		/// </summary>
		/// <param name="doc">Used Revit document</param>
		internal void ChangesCalculationFinished(Document doc)
		{
			if (null != doc)
			{
				// Results for a background document are dropped; the palette only reflects the
				// active document.
				var activeDoc = m_RevitUIApp.ActiveUIDocument?.Document;
				if (null != activeDoc && activeDoc.Equals(doc))
				{
					DockablePaneHelper.GetInstance().ShowDuringCheckForChanges(false);
					UpdateCurrentDataAndPalette(doc);
				}
			}
		}

		/// <summary>
		/// Execute the 'Ignore' change function for the current selected a Revit element
		/// Any current changes associated with the current selected Revit element will be marked as Ignored now
		/// </summary>
		public void IgnoreCurrentExternalChangesForCurrentSelectedElement()
		{
			ChangesRequestAccess(ChangesRequest.Type.kIgnoreChanges, CurrentChangesDataCollector);
		}

		/// <summary>
		/// Execute the 'Apply rules' change function for the current selected a Revit element
		/// Any current changes associated with the current selected Revit element will be applied rules
		/// </summary>
		public void ApplyRulesOnCurrentExternalChangesForCurrentSelectedElement()
		{
			ChangesRequestAccess(ChangesRequest.Type.kApplyRules, CurrentChangesDataCollector);
		}

		/// <summary>
		/// Register the current modeless UI to ModelessUIManager.
		/// </summary>
		public void Register()
		{
			if (m_ModelessID == System.Guid.Empty)
			{
				// Register modeless in ModelessUIManager
				m_ModelessID = ModelessUIManager.Instance().RegisterUI(this);
			}
		}

		/// <summary>
		/// Unregister the current modeless UI in the ModelessUIManager.
		/// </summary>
		public void Unregister()
		{
			if (m_ModelessID != System.Guid.Empty)
			{
				// Unregister modeless in ModelessUIManager
				ModelessUIManager.Instance().UnregisterUI(m_ModelessID);
			}
			// Reset even if already empty, so Register will request a new ID on the next view
			// activation or request.
			m_ModelessID = System.Guid.Empty;
		}

		/// <summary>
		/// Perform updates when the current Revit document active view changes
		/// </summary>
		/// <param name="doc">Current Revit document object</param>
		/// <param name="view">Active Revit document view object</param>
		public void OnViewActivated(Document doc, View view)
		{
			// Registration is lazy: a UI unregistered while a document was closing registers again
			// here when a view becomes active.
			if (m_ModelessID == System.Guid.Empty)
			{
				Register();
			}

			if (null != doc)
			{
				// The palette is rebuilt only when it is shown and the cached data belongs to
				// another document; switching views within the same document keeps the current
				// state.
				if(DockablePaneHelper.GetInstance().IsShown() && (null == CurrentDocData || null == CurrentDocData.RevitDocument ||
					!CurrentDocData.RevitDocument.Equals(doc)))
				{
					DockablePaneHelper.GetInstance().ShowDuringCheckForChanges(false);
					SetDefaultDocumentStateAndUpdatePalette(doc);
				}
			}
			else
			{
				Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Invalid document for Lightbox Changes palette",
																 "Lee Norwood", "2021/08/24");
			}
		}

		/// <summary>
		/// Perform updates when the current Revit document is opened
		/// </summary>
		/// <param name="doc">Current opened Revit document</param>
		public void OnDocumentOpened(Document doc)
		{
			if (DockablePaneHelper.GetInstance().IsShown())
			{
				DockablePaneHelper.GetInstance().ShowDuringCheckForChanges(false);
				SetDefaultDocumentStateAndUpdatePalette(doc);
			}
		}

		/// <summary>
		/// Perform updates after Revit Document is changed
		/// </summary>
		public void OnDocumentChanged(Document doc)
		{
			UpdateCurrentDataAndPalette(doc);
		}

		/// <summary>
		/// Perform updates before the current Revit document is closed
		/// </summary>
		/// <param name="doc">Current Revit document that is being closed</param>
		public void OnDocumentClosing(Document doc)
		{
			// Unregister first so no queued request is granted access while the closing document
			// is being reset.
			Unregister();
			SetDefaultDocumentStateAndUpdatePalette(doc);
		}

		/// <summary>
		/// Perform updates before the current Revit document is saved
		/// </summary>
		/// <param name="doc">Current Revit document</param>
		public void OnDocumentSaving(Document doc)
		{
			SetDefaultDocumentStateAndUpdatePalette(doc);
		}

		/// <summary>
		/// Update current Revit document state in Lightbox Changes palette and Document
		/// </summary>
		public void UpdateCurrentDataAndPalette(Document doc)
		{
			if (DockablePaneHelper.GetInstance().IsShown())
			{
				if (null != doc)
				{
					var activeDoc = m_RevitUIApp.ActiveUIDocument?.Document;
					if (null != activeDoc && activeDoc.Equals(doc))
					{
						// Perform updates after any document changes except ExternalReferenceLinks location update
						UpdateCurrentSelectionData(doc);

						if (null != CurrentDocData && null != CurrentDocData.RevitDocument)
						{
							if (CurrentDocData.RevitDocument.Equals(doc))
							{
								// Stays true when neither branch could fill the palette, which
								// falls back to the default state below.
								bool updateData = true;
								CurrentDocData.CloudModelViewReferencesNo = GetNumberOfCloudReferencesInDoc(doc);
								if (CurrentDocData.CloudModelViewReferencesNo > 0)
								{
									if (null != m_selectedCloudReference)
									{
										ElementId cloudModelRefId = m_selectedCloudReference.ElementId;
										var extDataType = ExternalDataTypeUtils.GetExternalDataType(doc, cloudModelRefId);
										if (null != extDataType)
										{
											// Once the selected cloud reference resolves to
											// external data, the default reset is skipped even if
											// the repository returns no changes status.
											updateData = false;
											string currentCloudModelName;
											string currentCloudModelViewName;
											string currentCloudModelVersionStr;
											IDictionary<string, string> propertiesInfo = extDataType.GetPropertiesInformation();
											propertiesInfo.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.ModelName.ToString(), out currentCloudModelName);
											propertiesInfo.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.ViewName.ToString(), out currentCloudModelViewName);
											propertiesInfo.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.Version.ToString(), out currentCloudModelVersionStr);
											CurrentDocData.CurrentCloudModelName = currentCloudModelName;
											CurrentDocData.CurrentCloudModelViewName = currentCloudModelViewName;
											// A version that does not parse leaves the previous
											// CurrentCloudModelVersion in place; -1 is only the
											// TryParse output.
											int currentCloudModelVersion = -1;
											if (Int32.TryParse(currentCloudModelVersionStr, out currentCloudModelVersion))
											{
												CurrentDocData.CurrentCloudModelVersion = currentCloudModelVersion;
											}

											CurrentDocData.CurrentCloudModelHasAssociations = HasAnyAssociations(doc, extDataType);

											DockablePaneHelper.GetInstance().DocDataUpdated(CurrentDocData.GetJSRevitDocState());
											if (CurrentDocData.CurrentCloudModelHasAssociations)
											{
												ChangesStatus changesStatus = Autodesk.LightboxDB.LightboxClientManager.GetInstance().GetChangesStatusFromRepo(doc, cloudModelRefId);

												if (null != changesStatus)
												{
													var newChangesData = new ExternalModelChangesDataCollector(doc, cloudModelRefId, extDataType, changesStatus);
													// False means highlighting happens immediately
													// instead of through a queued request; this path
													// already runs inside a document event.
													UpdateCurrentChangesAndTemporaryGraphics(newChangesData, false);
													DockablePaneHelper.GetInstance().ChangesUpdated(newChangesData.GetJSModelChangesData());
												}
											}
											else
											{
												UpdateCurrentChangesAndTemporaryGraphics(null, false);
												DockablePaneHelper.GetInstance().ChangesUpdated(null);
											}
										}
										// Reset current selection
										m_selectedLocalElement = null;
										DockablePaneHelper.GetInstance().LocalHighlightedElementSelectionChanged(null);
									}
									else if(null != m_selectedLocalElement && null != CurrentChangesDataCollector)
									{
										ElementId cloudModelRefId = CurrentChangesDataCollector.ExternalLinkInstanceRvtElementId;
										var extDataType = ExternalDataTypeUtils.GetExternalDataType(doc, cloudModelRefId);
										if (null != extDataType)
										{
											// HasAssociations comes from the last cloud reference
											// selection; it is not recomputed here.
											if (CurrentDocData.CurrentCloudModelHasAssociations)
											{
												updateData = false;
												ExternalModelChangesDataCollector changesData = null;
												ChangesStatus changesStatus = Autodesk.LightboxDB.LightboxClientManager.GetInstance().GetChangesStatusFromRepo(doc, cloudModelRefId);
												if (null != changesStatus)
												{
													changesData = new ExternalModelChangesDataCollector(doc, cloudModelRefId, extDataType, changesStatus);
													UpdateCurrentChangesAndTemporaryGraphics(changesData, false);
													DockablePaneHelper.GetInstance().ChangesUpdated(changesData.GetJSModelChangesData());
												}

												// changesData may be null when no status is found;
												// the element panel is still filled, but without
												// associations because no external data instance is
												// available.
												JSExternalModelElementData jsElemData = GetElementAssocDataInCloudModelReference(doc, m_selectedLocalElement.ElementId, changesData);
												DockablePaneHelper.GetInstance().LocalHighlightedElementSelectionChanged(jsElemData);
											}
										}
									}
								}

								if (updateData)
								{
									SetDefaultDocumentStateAndUpdatePalette(doc);
								}
							}
						}
						else
						{
							SetDefaultDocumentStateAndUpdatePalette(doc);
						}
					}
				}
				else
				{
					Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Invalid document for Lightbox Changes palette",
																 "Lee Norwood", "2021/08/24");
				}
			}
		}

		/// <summary>
		/// Set Lightbox Current document default palette state
		/// </summary>
		public void SetDefaultDocumentStateAndUpdatePalette(Document doc)
		{
			var activeDoc = m_RevitUIApp?.ActiveUIDocument?.Document;
			if (null != activeDoc && activeDoc.Equals(doc))
			{
				var currentDocData = GetOrCreateCurrentDocData(doc);
				if (null != currentDocData)
				{
					currentDocData.ResetCurrentCloudModelData();
					currentDocData.CloudModelViewReferencesNo = GetNumberOfCloudReferencesInDoc(doc);
					// CurrentDocData and currentDocData are the same object here, since
					// GetOrCreateCurrentDocData assigns and returns the property.
					DockablePaneHelper.GetInstance().DocDataUpdated(CurrentDocData.GetJSRevitDocState());
					// Clearing the collector also removes the previous link's temporary highlights
					// right away.
					UpdateCurrentChangesAndTemporaryGraphics(null);
					DockablePaneHelper.GetInstance().ChangesUpdated(null);

					m_selectedLocalElement = null;
					m_selectedCloudReference = null;
					DockablePaneHelper.GetInstance().LocalHighlightedElementSelectionChanged(null);
				}
				else
				{
					Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Invalid document for Lightbox Changes palette",
																 "Lee Norwood", "2021/08/24");
				}
			}
		}

		/// <summary>
		/// JavaScript element data. Get selected element data
		/// </summary>
		/// <returns>JavaScript element data</returns>
		public JSExternalModelElementData GetSelectedLocalElementData()
        {
			JSExternalModelElementData jsElemData = null;
			// Requires both a previous cloud reference selection, which sets the collector, and a
			// selected local element.
			if (null != CurrentChangesDataCollector && null != m_selectedLocalElement && CurrentDocData.CurrentCloudModelHasAssociations)
            {
				var doc = m_RevitUIApp.ActiveUIDocument?.Document;
				if(null != doc)
                {
					jsElemData = GetElementAssocDataInCloudModelReference(doc, m_selectedLocalElement.ElementId, CurrentChangesDataCollector);
                }
            }
			return jsElemData;
        }
		/// <summary>
		/// Updated all current Changes (collected) data and related 3D Revit Temporary Graphics with a new Changes (collected) data set
		/// All obsolete revit associated objects (if any) will be Unhighlighted
		/// All non-overridden revit associated objects with the new Changes (collected) data without any hightlight colors will be Highlighted with the Alert color in Revit
		/// </summary>
		/// <param name="updatedChangesData">New Changes (collected) data</param>
		/// <param name="addGraphicsUpdateRequest">Add a graphics update Request</param>
		private void UpdateCurrentChangesAndTemporaryGraphics(ExternalModelChangesDataCollector updatedChangesData, bool addGraphicsUpdateRequest = false)
		{
			// The old highlights are removed before the collector is replaced; after assignment
			// the old link instance can no longer be reached.
			if (null != CurrentChangesDataCollector)
			{
                if(addGraphicsUpdateRequest)
                {
					// With a queued request the clear carries the old collector, so
					// ExecuteAllRequests resets the old link, not the new one.
					ChangesRequestAccess(ChangesRequest.Type.kClearTempGraphics, CurrentChangesDataCollector);
				}
				else
				{
					ResetAllHighlightedObjects(CurrentChangesDataCollector);
				}
			}
			CurrentChangesDataCollector = updatedChangesData;
			// New highlights are drawn only while the palette is visible; the collector is stored
			// either way.
			if (DockablePaneHelper.GetInstance().IsShown() && null != updatedChangesData)
			{
				if (addGraphicsUpdateRequest)
				{
					ChangesRequestAccess(ChangesRequest.Type.kDisplayTempGraphics, CurrentChangesDataCollector);
				}
				else
				{
					HighlightChangedAssociatedObjects(CurrentChangesDataCollector);
				}
			}
		}

		/// <summary>
		/// Execute ignore changes for current Revit selected element
		/// All changes (found both locally-changes - user modified objects or cloud-changes - external changes) associated with current Revit selected element will be ignored
		/// </summary>
		private void IgnoreCurrentChangesForSelectedRvtElement(Document doc)
		{
			if (null != m_selectedLocalElement && null != CurrentChangesDataCollector)
			{
				Autodesk.LightboxDB.LightboxClientManager.GetInstance().IgnoreChangesForRvtElement(doc, m_selectedLocalElement.ElementId, CurrentChangesDataCollector.Changes);
			}
		}

		/// <summary>
		/// Execute apply rules changes for current Revit selected element
		/// All changes (found both locally-changes - user modified objects or cloud-changes - external changes) associated with current Revit selected element will be executed with the apply rules
		/// </summary>
		private void ExecuteRulesOnChangesForSelectedRvtElement(Document doc)
		{
			if (null != m_selectedLocalElement && null != CurrentChangesDataCollector)
			{
				Autodesk.LightboxDB.LightboxClientManager.GetInstance().ExecuteRulesOnChangesForRvtElement(doc, m_selectedLocalElement.ElementId, CurrentChangesDataCollector.Changes);
			}
		}

		/// <summary>
		/// Request the owner to access this modeless UI
		/// </summary>
		/// <param name="requestType">Changes request type</param>
		private void ChangesRequestAccess(ChangesRequest.Type requestType, ExternalModelChangesDataCollector emcdc)
		{
			// The request needs a valid ID, because access is requested by that ID.
			if (m_ModelessID == System.Guid.Empty)
			{
				Register();
			}
			var req = new ChangesRequest(requestType);
			req.ChangesData = emcdc;

			// Requests pile up until access is granted; ExecuteAllRequests runs them in the order
			// they were added.
			m_Requests.Add(req);
			ModelessUIManager.Instance().RequestAccess(m_ModelessID);
		}

		/// <summary>
		/// Highlight Associated Objects from Revit Cloud Model Reference.
		/// External objects associated with local objects without any associations reconciliation will be added (if not associated) and highlighted with the Alert color.
		/// External objects already associated with local objects will be added and highlighted with the alert color even if changes were detected on them or not.
		/// </summary>
		/// <param name="emcdc">Externally changed data collection</param>
		private void HighlightChangedAssociatedObjects(ExternalModelChangesDataCollector emcdc)
		{
			if (null != emcdc)
			{
				ExternalDataType extDataInstance = emcdc.ExternalDataInstance;
				if (null != extDataInstance)
				{
					HashSet<ulong> externalObjectsLmvIds = null;
					HashSet<ElementId> localObjects = null;
					
					GetChangedAssociatedExternalAndLocalObjects(emcdc, out externalObjectsLmvIds, out localObjects);

					var affObj = new HighlightHelper.ExternalDataInstanceObjectsHighlightData()
					{
						InstanceId = emcdc.ExternalLinkInstanceRvtElementId,
						EDI = emcdc.ExternalDataInstance,
						ExternalObjectsLmvIds = externalObjectsLmvIds,
						ObjectsColor = ColorOptions.GetColorOptions().AlertColor,
					};
					HighlightHelper.TemporaryHighlightObjects(emcdc.RevitDocument, new HashSet<HighlightHelper.ExternalDataInstanceObjectsHighlightData> { affObj }, localObjects);
				}
			}
		}

		/// <summary>
		/// Reset all temporary highlighted objects (if any)
		/// </summary>
		/// <param name="emcdc">Current collected data for external changes</param>
		private void ResetAllHighlightedObjects(ExternalModelChangesDataCollector emcdc)
		{
			if (null != emcdc)
			{
				// Passing null for the object sets clears every temporary highlight on this link
				// instance, not just the changed ones.
				HighlightHelper.ResetTemporaryHighlightedObjects(emcdc.RevitDocument, emcdc.ExternalLinkInstanceRvtElementId,
					emcdc.ExternalDataInstance, null, null);
			}
		}

		/// <summary>
		/// Update Revit current selection data
		/// </summary>
		/// <param name="doc">Iutput Revit Document</param>
		private void UpdateCurrentSelectionData(Document doc)
		{
			if (null != doc)
			{
				// Both selections are cleared first, so any selection other than a single
				// qualifying element leaves nothing selected.
				m_selectedLocalElement = null;
				m_selectedCloudReference = null;

				if (null != m_RevitUIApp)
				{
					var activeDoc = m_RevitUIApp.ActiveUIDocument?.Document;

					if (null != activeDoc && activeDoc.Equals(doc))
					{
						IList<Autodesk.Revit.DB.Reference> currentSelection = m_RevitUIApp.ActiveUIDocument?.Selection?.GetReferences()?.ToList();
						// Only a single-element selection is tracked; an empty or multi-element
						// selection clears both references.
						if (null != currentSelection && currentSelection.Count() == 1)
					    {
							ElementId selElemId = currentSelection[0].ElementId;
							ExternalDataType extDataType = null;
							// A picked linked element is never treated as a cloud reference; only
							// a host element can carry the external data type.
							if (ElementReferenceType.REFERENCE_TYPE_LINKED_ELEMENT != currentSelection[0].ElementReferenceType)
							{
								extDataType = ExternalDataTypeUtils.GetExternalDataType(activeDoc, selElemId);
							}

							if (null != extDataType)
						    {
								m_selectedCloudReference = currentSelection[0];
						    }
							else
							{
								// A local element counts as selected only if it is in the same
								// document, is not the link instance itself and currently has a
								// temporary graphics override, that is, it was highlighted as
								// changed.
								if(null != CurrentChangesDataCollector && null != CurrentChangesDataCollector.RevitDocument &&
									CurrentChangesDataCollector.RevitDocument.Equals(activeDoc) &&
									selElemId != CurrentChangesDataCollector.ExternalLinkInstanceRvtElementId)
								{
									var allTempOverriddenElem = Autodesk.Revit.DB.LightboxClientManager.GetInstance().GetTemporaryGraphicsOverrides(activeDoc);
									if (null != allTempOverriddenElem && allTempOverriddenElem.Contains(selElemId))
								    {
										m_selectedLocalElement = currentSelection[0];
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Get Changed Associated External And Local Objects
		/// </summary>
		/// <param name="emcdc">Externally changed data collection</param>
		/// <param name="externalObjectsLmvIds">External objects lmv ids</param>
		/// <param name="localObjects">Local revit elements objects ids</param>
		private void GetChangedAssociatedExternalAndLocalObjects(ExternalModelChangesDataCollector emcdc,
			out HashSet<ulong> externalObjectsLmvIds, out HashSet<ElementId> localObjects)
        {
			externalObjectsLmvIds = null;
			localObjects = null;
			if (null != emcdc&&null != emcdc.ExternalDataInstance)
			{
				ExternalDataType extDataInstance = emcdc.ExternalDataInstance;

				// The set is null when FindLmvIds or its Values return null; the highlight data
				// then gets no external IDs.
				externalObjectsLmvIds =
					 Autodesk.CoordinationModelDB.BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().FindLmvIds(extDataInstance, emcdc.ModifiedAssociatedObjects)?.Values?.ToHashSet();

				localObjects = new HashSet<ElementId>();
				if (emcdc.ModifiedAssociatedObjects?.Count > 0 || emcdc.DeletedAssociatedObjects?.Count > 0)
                {
					var lightboxProjectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(emcdc.RevitDocument);

					// Union throws if DeletedAssociatedObjects is null while Modified is not; when
					// Modified is null the ?. yields null and the deleted set is used alone.
					var modifiedExternalAssocObjectsIds = emcdc.ModifiedAssociatedObjects?.Union(emcdc.DeletedAssociatedObjects)?.ToHashSet();
					if (null == modifiedExternalAssocObjectsIds)
					{
						modifiedExternalAssocObjectsIds = emcdc.DeletedAssociatedObjects;
					}

					if (null != modifiedExternalAssocObjectsIds)
					{
						var externalProjectId = ExternalDataTypeUtils.GetProjectId(extDataInstance);
						var externalItemId = ExternalDataTypeUtils.GetItemId(extDataInstance);

						var referencesRepository = Engine.GetReferencesRepository(lightboxProjectId);
						if (null != referencesRepository)
						{
							// -1 means the link is not registered in the references repository, so
							// no local objects are collected.
							int refId = referencesRepository.FindReferenceId(externalProjectId, externalItemId);
							if (refId > -1)
							{
								var assocRepo = Engine.GetAssociationsRepository(lightboxProjectId);
								if (null != assocRepo)
								{
									foreach (var externalModifiedId in modifiedExternalAssocObjectsIds)
									{
										var assocs = assocRepo.FindByExternalId(refId, externalModifiedId);
										if (null != assocs)
										{
											ElementId currentLocalElemId = null;
											foreach (var assoc in assocs)
											{
												// Associations whose LocalId does not parse, or
												// parses to an ID not above InvalidElementId, are
												// skipped.
												if (ElementId.TryParse(assoc.LocalId, out currentLocalElemId) &&
													ElementId.InvalidElementId < currentLocalElemId)
												{
													localObjects.Add(currentLocalElemId);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Check if current cloud reference (data context) has any associations
		/// </summary>
		/// <param name="doc">Current revit document</param>
		/// <param name="edi">Current cloud reference (data context)</param>
		/// <returns>True if current cloud reference (data context) has any associations, false otherwise</returns>
		private bool HasAnyAssociations(Document doc, ExternalDataType edi)
        {
			bool hasAssoc = false;
			var lightboxProjectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(doc);
			var refRepo = Engine.GetReferencesRepository(lightboxProjectId);
			if (null != refRepo)
			{
				IDictionary<string, string> extDataInstanceProps = edi.GetPropertiesInformation();
				string projectId;
				extDataInstanceProps.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.ProjectId.ToString(), out projectId);
				string itemId;
				extDataInstanceProps.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.ItemId.ToString(), out itemId);
				int refId = refRepo.FindReferenceId(projectId, itemId);
				// A missing project or item property passes null to FindReferenceId; any negative
				// result counts as no associations.
				if (-1 < refId)
				{
					var assocRepo = Engine.GetAssociationsRepository(lightboxProjectId);
					if (null != assocRepo)
					{
						var assocs = assocRepo.FindByExternalReferenceId(refId);
						if (null != assocs && assocs.Any())
                        {
							hasAssoc = true;
                        }
					}
				}
			}
			return hasAssoc;
		}

		/// <summary>
		/// Get number of Cloud Model View references in the input Revit document
		/// </summary>
		/// <param name="doc">Input revit document</param>
		/// <returns>Number of cloud model view references in the input Revit document</returns>
		private int GetNumberOfCloudReferencesInDoc(Document doc)
        {
			int numCloudModelViewReferences = 0;
			if (null != doc)
			{
				var lightboxProjectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(doc);
				var refRepo = Engine.GetReferencesRepository(lightboxProjectId);
				if (null != refRepo)
				{
					// Counts every reference in the repository, not only those placed in the
					// active view.
					numCloudModelViewReferences = refRepo.Count();
				}
			}
			return numCloudModelViewReferences;
		}

		/// <summary>
		/// Get Element Cloud Model Associated Data In Cloud Model Reference
		/// </summary>
		/// <param name="doc">Input revit document</param>
		/// <param name="elemId">Selected element revit element id</param>
		/// <param name="emcdc">Element data in cloud model reference data collector (if any)</param>
		/// <returns>Element Cloud Model Associated Data for the current selected element in cloud model reference</returns>
		private JSExternalModelElementData GetElementAssocDataInCloudModelReference(Document doc, ElementId elemId, ExternalModelChangesDataCollector emcdc)
        {
			JSExternalModelElementData jsElemData = null;

			var rvtElem = doc.GetElement(elemId);
			if (null != rvtElem)
            {
				jsElemData = new JSExternalModelElementData();

				jsElemData.ElemName = rvtElem.Name;

				// Elements with a blank name fall back to their category name, which may also be
				// null.
				if (string.IsNullOrWhiteSpace(jsElemData.ElemName))
				{
					jsElemData.ElemName = rvtElem.Category?.Name;
				}
				jsElemData.AssocElems = new List<JSAssocElemData>();

				var elemIdStr = elemId.ToString();
				var lightboxRegId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(doc);
				var assocRepo = Engine.GetAssociationsRepository(lightboxRegId);
				var rulesRepo = Engine.GetRulesSetRepository(lightboxRegId);
				var refRepo = Engine.GetReferencesRepository(lightboxRegId);
				if (null != assocRepo && null != rulesRepo && null != refRepo)
				{
					var assocs = assocRepo.FindByLocalId(elemIdStr);
					if (null != assocs && assocs.Any())
					{
						ExternalDataType extDataInstance = emcdc?.ExternalDataInstance;
						if (null != extDataInstance)
						{
							IDictionary<string, string> extDataInstanceProps = extDataInstance.GetPropertiesInformation();
							if (null != extDataInstanceProps)
							{
								string projectId;
								extDataInstanceProps.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.ProjectId.ToString(), out projectId);
								string itemId;
								extDataInstanceProps.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.ItemId.ToString(), out itemId);
								int refId = refRepo.FindReferenceId(projectId, itemId);
								if (refId > -1)
								{
									var bim360srv = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer();
									foreach (var assoc in assocs)
									{
										if (assoc.ReferenceId == refId)
										{
											var assocElem = new JSAssocElemData();

											string elemName = string.Empty;

											var srvElemKey = bim360srv.GetObjectKey(extDataInstance, assoc.ExternalId);

											// A negative key means the object is not found in the
											// current external model, so the name is looked up
											// among the deletion records instead.
											if (srvElemKey >= 0)
											{
												IList<ExternalDataPropertyInfo> srvElemParams = bim360srv.GetObjectParameters(extDataInstance, srvElemKey);
												if (null != srvElemParams && srvElemParams.Count > 0)
												{
													// Only the first parameter reported for the object
													// is used as its display name.
													ExternalDataPropertyInfo paramInfo = srvElemParams.First();
													elemName = bim360srv.GetParameterValue(extDataInstance, srvElemKey, paramInfo.CategoryName, paramInfo.KeyName);
												}
											}
											else if (null != emcdc && emcdc.DeletedAssociatedObjects.Contains(assoc.ExternalId))
											{
												ChangeInfo externalDeletedElemInfo = null;
												if (emcdc.Changes.DeletedElements.TryGetValue(assoc.ExternalId, out externalDeletedElemInfo))
												{
													assocElem.IsDeleted = true;

													// Deleted elements keep their last name in the old
													// value of this property change key; if it is
													// missing, the association is listed without a name.
													var nameCatKey = "__name__";
													var nameParKey = "name";
													string nameChangeKey = ChangeInfo.GetPropertyChangesKey(nameCatKey, nameParKey);
													ChangeInfo.PropertyOldNewMap nameChangedProperty;
													if (externalDeletedElemInfo.PropertiesChanges.TryGetValue(nameChangeKey, out nameChangedProperty))
													{
														elemName = nameChangedProperty.oldValue;
													}
												}
											}

											if (!string.IsNullOrEmpty(elemName))
											{
												assocElem.AssocElemName = elemName;
											}

											assocElem.AssocElemRules = new List<string>();
											var rulesSet = rulesRepo.FindById(assoc.RulesSetId);
											if (null != rulesSet && null != rulesSet.Rules && rulesSet.Rules.Any())
											{
												foreach (var ruleId in rulesSet.Rules)
												{
													var rule = Engine.RulesManager.GetRuleById(ruleId);
													if (null != rule)
													{
														assocElem.AssocElemRules.Add(rule.Name);
													}
												}
											}

											jsElemData.AssocElems.Add(assocElem);
											// Element can be related to only one external element
											break;
										}
									}
								}
							}
						}
					}
				}
			}
			return jsElemData;
        }

		/// <summary>
		/// JavaScript revit document state
		/// </summary>
		internal JSRevitDocState GetActiveDocumentState()
        {
			JSRevitDocState jsDocState = null;
			if(null != CurrentDocData)
            { 
				jsDocState = CurrentDocData.GetJSRevitDocState();
			}
			return jsDocState;
        }
	}
}
