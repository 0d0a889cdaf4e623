/*
 * Runs two checks between a Revit document and the steel model attached to it. CheckCurrentModel
 * matches each steel object to a Revit element or subelement and journals how long the audit took.
 * CheckCustomConnections restores each custom connection type's stored template to a temporary
 * file. Where the template's user-defined connection name differs from the type's family name, it
 * renames the connection and writes the template back, all inside one transaction. Both skip their
 * work while a steel task is in progress, and both turn any exception into eNotOk.
 */
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.SteelConnectionsDB.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Document = Autodesk.Revit.DB.Document;



namespace Autodesk.SteelConnectionsDB
{
	internal static class AuditHelper
	{

		/// <summary>
		/// Check if the current model is broken or not.
		/// </summary>
		/// <returns>The result of the audit check.</returns>
		internal static eAuditCheckResult CheckCurrentModel(Document doc)
		{
			// Kept when the document has no steel attachments, so callers can tell an unfabricated
			// model apart from a broken one.
			eAuditCheckResult retVal = eAuditCheckResult.eNoFabricationFound;
			try
			{
				// check for stored attachments:
				SteelAttDocument satt = SteelModelManager.Instance.GetAttachments(doc);
				if (satt != null)
				{
					retVal = eAuditCheckResult.eOk;
					// An in-progress task ends the check early with eOk, so nothing is compared
					// and no audit time is journaled.
					if (SteelModelUtilities.IsAnyTaskInProgress(doc, true))
						return retVal;
					
					Stopwatch sw = null;
					sw = Stopwatch.StartNew();
					if (Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().IsAnySteelTaskSecondaryData(doc))
					{
						SCAssert.Assert(false, "Audit: Found SteelTaskSecondaryData in Revit model when there's no steel task in progress!");
					}
					// Now we need check if all objects are valid (there are no leftouts).
					RvtExtLink link = satt.RevitLink;
					using (var trans = new FabricationReadOnlyTransaction(doc))
					{
						var filter = SteelDwgServices.GetFilterForRvtUserRelevantObjects();
						var dwgIds = ElementSelection.GetASElements(doc, filter, true);
						int numOfDwgIds = dwgIds.Count();
						int numOfRevitElements = ElementSelection.GetNumberOfRelevantRevitElements(doc, true);
						// A count mismatch alone marks the model broken: 12 steel objects against
						// 10 relevant Revit elements gives eNotOk before any id is looked up.
						if (numOfDwgIds != numOfRevitElements)
						{
							retVal = eAuditCheckResult.eNotOk;
							SCAssert.Assert(false, "Audit: The relevant number of revit elements (" 
								+ numOfRevitElements + ") differs from the number of objects (" + numOfDwgIds + ") in dwg!");
						}

						if (retVal == eAuditCheckResult.eOk)
						{
							// With equal counts, each steel object must map through the link to an
							// existing element. If the link gives InvalidElementId for its handle,
							// it must map to a subelement instead.
							foreach (var dwgId in dwgIds)
							{
								// Stops at the object after the first failure, so nothing more is
								// checked once the result is eNotOk.
								if (retVal == eAuditCheckResult.eNotOk)
									break;
								ElementId revitId = link.GetRevitId(dwgId.Handle);
								if (ElementId.InvalidElementId != revitId)
								{
									Element elem = doc.GetElement(revitId);
									if (null == elem)
									{
										retVal = eAuditCheckResult.eNotOk;
										SCAssert.Assert(false, "This AS object id doesn't have a RVT element counterpart!!!");
									}
								}
								else
								{
									Subelement revitSub = SteelModelUtilities.GetRvtSubelementFromASObjHandle(doc, dwgId.Handle);
									if (null == revitSub)
									{
										retVal = eAuditCheckResult.eNotOk;
										SCAssert.Assert(false, "This AS object id doesn't have a RVT subelement counterpart!!!");
									}								}
							}
						}
						else if (numOfDwgIds > numOfRevitElements)
						{
							// Reached only when there are more steel objects than Revit elements,
							// e.g. 12 against 10. Every object is checked by the same rule,
							// without stopping and without changing the result. With 10 against
							// 12, no object is checked.
							foreach (var dwgId in dwgIds)
							{
								eAuditCheckResult checkState = eAuditCheckResult.eOk;
								ElementId revitId = link.GetRevitId(dwgId.Handle);
								if (ElementId.InvalidElementId != revitId)
								{
									Element elem = doc.GetElement(revitId);
									if (null == elem)
										checkState = eAuditCheckResult.eNotOk;
								}
								else
								{
									Subelement revitSub = SteelModelUtilities.GetRvtSubelementFromASObjHandle(doc, dwgId.Handle);
									if (null == revitSub)
										checkState = eAuditCheckResult.eNotOk;
								}

								if (checkState != eAuditCheckResult.eOk)
								{
									var dwgObj = DatabaseManager.Open(dwgId);
									var type = dwgObj.Type();
								}
							}
							
						}

					}

					// Covers the secondary-data check and the comparison.
					sw.Stop();
					ApplicationUtilities.WriteJournalComment($"Cyborg: Audit time: {sw.ElapsedMilliseconds} milliseconds", true);
				}
			}
			catch (Exception e)
			{
				retVal = eAuditCheckResult.eNotOk;
				SCAssert.Assert(false, e);
			}
			return retVal;
		}

		/// <summary>
		/// Check if the Custom Connections are valid.
		/// </summary>
		/// <returns>The result of the fix</returns>
		internal static eAuditCheckResult CheckCustomConnections(Document doc, ICollection<ElementId> selectedElements, out int nUpdated)
		{
			// Stays eNoFabricationFound while a task is in progress or when no custom type is
			// found. It becomes eOk once types exist, and eNotOk if any connection is renamed.
			eAuditCheckResult retVal = eAuditCheckResult.eNoFabricationFound;
			nUpdated = 0;
			try
			{
				var satt = SteelModelManager.Instance.GetAttachments(doc);
				if (SteelModelUtilities.IsAnyTaskInProgress(doc, true))
					return retVal;

				RvtExtLink link = satt.RevitLink;
				
				// All template rewrites share this transaction, which is committed at the end only
				// if at least one type was updated.
				using (FabricationTransaction trans = new FabricationTransaction(doc, false, "Fix Family Name for Custom Connections"))
				{
					var typesToFix = GetCustomConnectionTypes(doc, selectedElements);

					if (typesToFix != null && typesToFix.Count > 0)
						retVal = eAuditCheckResult.eOk;

					foreach (var type in typesToFix)
					{
						if (null != type)
						{
							string fname = string.Empty;
							Guid uniqueGuid = Guid.Empty;
							string dataHash = string.Empty;
							// The temporary file name is built from the template's unique GUID,
							// and only when both the GUID and the data hash are present; otherwise
							// fname stays empty.
							if (type.GetCustomConnectionTemplateUniqueId(ref uniqueGuid) && uniqueGuid != Guid.Empty &&
								type.GetCustomConnectionTemplateDataHash(ref dataHash) && !string.IsNullOrEmpty(dataHash))
							{
								
								fname = GetUserConnectionTemplateFileName(uniqueGuid.ToString());
								Autodesk.AdvanceSteel.DocumentManagement.Document doc1;
								OpenDatabase oDb = CustomConnectionUtils.FindTemplateOpenDb(fname, out doc1);
							}

							// A size of zero or less skips the type. Otherwise the bytes are
							// copied through a marshal buffer of that size.
							int nSize = type.GetCustomConnectionTemplateDataSize();
							
							if (nSize > 0)
							{
								using (var marshaller = new MarshalBufferManager(nSize))
								{
									type.GetCustomConnectionTemplateData(marshaller.Buffer, marshaller.BufferSize);
									bool bRet = SteelModelUtilities.RestoreModelFromData(marshaller.GetBytes(), fname);
									// The restored file is processed only when
									// RestoreModelFromData succeeds and a file exists at fname.
									if (bRet && File.Exists(fname))
									{
										using (var tdoc = DocumentManager.GetCurrentDocument())
										{
											bool restoreModel = false;
											OpenDatabase prevOdb = tdoc.CurrentDatabase;
											OpenDatabase cdb = null;
											Autodesk.AdvanceSteel.DocumentManagement.Document prevDoc = null;

											Autodesk.AdvanceSteel.CADLink.Database.Database newCadBase = Autodesk.AdvanceSteel.CADLink.Database.Database.CreateDatabase(false, true);
											// The template file is opened as a new CAD database
											// and made current for both the enabler and the
											// current document before its connections are queried.
											if (null != newCadBase && newCadBase.Open(fname))
											{
												SteelDwgServices.Instance.Enabler.SetCurrentDatabase(newCadBase);
												prevDoc = DocumentManager.GetCurrentDocument();
												
												if (prevDoc != null)
												{
													prevDoc.CurrentCADDatabase = newCadBase;
													cdb = prevDoc.CurrentDatabase;
													if (null != cdb)
													{
														using (var acc = new DocumentAccess(prevDoc, false)) // document write access mode
														{
															// get all the UserDefinedConnections
															ObjectId[] ab;
															// get all user defined connections
															ClassTypeFilter aFilter = new ClassTypeFilter();
															aFilter.AppendAcceptedClass(FilerObject.eObjectType.kUserDefinedConnectionObj);
															DatabaseManager.GetModelObjectIds(out ab, aFilter, prevDoc.CurrentDatabase.CADDatabase);
															
															// A template should hold one user-defined
															// connection; any other count only raises an
															// assertion, and every connection found is still
															// checked.
															SCAssert.Assert(ab.Length == 1, "There should only be one UserDefinedConnection object!");
															foreach (var id in ab)
															{
																Autodesk.AdvanceSteel.ConstructionTypes.UserDefinedConnection udc = 
																	DatabaseManager.Open(id) as Autodesk.AdvanceSteel.ConstructionTypes.UserDefinedConnection;
																string currentFamilyTypeName = type.FamilyName;
																// A connection named A on a type whose family name
																// is B is renamed to B, which marks the model for
																// write-back and sets eNotOk.
																if (udc != null && udc.Name != currentFamilyTypeName)
																{
																	udc.Name = currentFamilyTypeName;
																	restoreModel = true;
																	retVal = eAuditCheckResult.eNotOk;
																}
															}
															acc.Commit();
														}
														// Saving puts the rename into fname, which is read
														// back below. The template database is then closed
														// and released before the captured database is made
														// current again.
														newCadBase.Save();
														cdb.CADDatabase.CloseInput(true);
														DocumentManager.DestroyDatabase(cdb.CADDatabase);
														cdb.CADDatabase.ReleaseDatabase();
														cdb = null;
													}
												}
												
												newCadBase.CloseInput(true);
												SteelDwgServices.Instance.Enabler.SetCurrentDatabase(prevOdb.CADDatabase);
											}

											// Only renamed templates are written back: the saved
											// file is read into bytes and a header, stored on the
											// type with the same unique GUID, and counted as one
											// update.
											if (restoreModel)
											{
												byte[] byteData = null;
												string modelHead = string.Empty;
												SteelModelUtilities.GetModelDataFromFile(fname, out byteData, out modelHead);
												using (var submarshaller = new MarshalBufferManager(byteData))
												{
													type.SetCustomConnectionTemplateData(submarshaller.Buffer, submarshaller.BufferSize, modelHead, uniqueGuid);
													++nUpdated;
												}
											}
										}
										File.Delete(fname);
									}
								}
							}
						}
					}
					if (nUpdated > 0)
					{
						trans.Commit();
					}
				}
			}
			catch (Exception e)
			{
				retVal = eAuditCheckResult.eNotOk;
				SCAssert.Assert(false, e);
				// After any exception no updates are reported, including ones counted before it.
				nUpdated = 0;
			}
			return retVal;
		}

        const long customConnectionsCategoryId = -2009030;

		internal static ICollection<StructuralConnectionHandlerType> GetCustomConnectionTypes(Document document, ICollection<ElementId> selectedElements)
		{
			List<StructuralConnectionHandlerType> retVal = new List<StructuralConnectionHandlerType>();
			// A null or empty selection widens the search to every element of that category in the
			// document.
			if (selectedElements == null || selectedElements.Count <= 0)
			{
				
				var collector = new FilteredElementCollector(document);
				collector.OfCategory((BuiltInCategory)customConnectionsCategoryId);

				selectedElements = collector.ToElementIds();
			}

			// get the Ids and then collect the non-repeated structural custom connection handler type of the connection
			retVal = selectedElements.Select((elId) => document.GetElement(elId)).Where((elem) => elem is StructuralConnectionHandler && ((StructuralConnectionHandler)elem).IsCustom())
				.Select((elem) => ((StructuralConnectionHandler)elem)?.GetTypeId())
				.Distinct().Select((rvtTypeId) => document.GetElement(rvtTypeId) as StructuralConnectionHandlerType)
				.ToList();

			// Keeps only custom StructuralConnectionHandlers and maps each to its type, with
			// duplicate type ids removed, so three custom handlers sharing two types give two
			// entries. A type id that does not resolve to a StructuralConnectionHandlerType yields
			// a null entry, which callers skip.
			return retVal;
		}

		/// <summary>
		/// Get the customConnection template file name, which is useful for opening the template as an external
		/// database for restoring model.
		/// </summary>
		static string GetUserConnectionTemplateFileName(string name)
		{
			string filename = string.Empty;
			name += ".dwg";
			// For example, the name G becomes G.dwg under the temp path, so the same template GUID
			// always maps to the same file.
			filename = Path.Combine(Path.GetTempPath(), name);

			return filename;
		}
	}
}
