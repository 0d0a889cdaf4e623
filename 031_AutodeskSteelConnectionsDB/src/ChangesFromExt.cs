using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.SteelConnectionsDB.Utils;
using Autodesk.SteelConnectionsDB.Warnings;
using DotNetRoots.Engineering;

using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Autodesk.Revit.DB.Structure;
using Autodesk.AdvanceSteel.CADAccess;
using System.IO.Compression;
using Autodesk.AdvanceSteel.Header;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.SteelConnectionsDB
{
	/// <summary>
	/// Tracking of the changes that are made through   
	/// Cyborg.
	/// </summary>
	internal class ChangesFromExt
	{
		// models separation controled by the document guid
		private Dictionary<string, SteelModelChanges> _modelsChanges = new Dictionary<string, SteelModelChanges>();
		/// <summary>
		/// Pending changes per model, keyed by the external model id.
		/// </summary>
		internal Dictionary<string, SteelModelChanges> ModelsChanges
		{
			get => _modelsChanges; set => _modelsChanges = value;
		}

		// models warnings controled by the document guid
		private Dictionary<string, WarningsChanges> _modelsWarningsChanges = new Dictionary<string, WarningsChanges>();
		internal Dictionary<string, WarningsChanges> WarningsChanges
		{
			get => _modelsWarningsChanges; set => _modelsWarningsChanges = value;
		}


		
		/// <summary>
		/// Unlike GetWarningsChanges, this creates an empty entry when none exists, so it never
		/// returns null.
		/// </summary>
		internal SteelModelChanges GetChanges(string strModelId)
		{
			SteelModelChanges retChanges = null;
			// get the changes of the document it needs to be synced
			_modelsChanges.TryGetValue(strModelId, out retChanges);
			if (retChanges == null)
			{
				// 1. there are no changes for that one, we will make the entry valid
				retChanges = new SteelModelChanges();
				_modelsChanges.Add(strModelId, retChanges);
			}
			return retChanges;
		}

		/// <summary>
		/// Returns null when the model has no recorded warnings.
		/// </summary>
		internal WarningsChanges GetWarningsChanges(string strModelId)
		{
			WarningsChanges retChanges = null;
			// get the changes of the document it needs to be synced
			_modelsWarningsChanges.TryGetValue(strModelId, out retChanges);
			return retChanges;
		}

		internal void AddChangedItem(object caller, string strModelId, string strHandle, Guid itemUid)
		{
			// Only the steel services object is meant to record changes; other callers get an
			// assertion, but the change is still recorded.
			SCAssert.Assert(caller != null && caller is SteelDwgServices,
				"You might be trying to call this method illegally and potentially break work-sharing.");
			SteelModelChanges modelChanges = null;
			// there are no changes with that model
			if (!_modelsChanges.TryGetValue(strModelId, out modelChanges))
			{
				// we need to add that document id to be tracked
				// 1. there are no changes for that one, we will make the entry valid
				modelChanges = new SteelModelChanges();
				_modelsChanges.Add(strModelId, modelChanges);
			}
			modelChanges.AddChangedItem(strHandle, itemUid);
		}
		internal void AddNewItem(object caller, string strModelId, string strHandle, Guid itemUid)
		{
			SCAssert.Assert(caller != null && caller is SteelDwgServices,
					"You might be trying to call this method illegally and potentially break work-sharing or something else.");
			SteelModelChanges modelChanges = null;
			// there are no changes with that model
			if (!_modelsChanges.TryGetValue(strModelId, out modelChanges))
			{
				// 1. there are no changes for that one, we will make the entry valid
				// we need to add that document id to be tracked
				modelChanges = new SteelModelChanges();
				_modelsChanges.Add(strModelId, modelChanges);
			}
			modelChanges.AddNewItem(strHandle, itemUid);
		}
		internal void AddNewItems(object caller, string strModelId, Dictionary<string, Guid> items)
		{
			SCAssert.Assert(caller != null && caller is SteelDwgServices,
					"You might be trying to call this method illegally and potentially break work-sharing or something else.");
			SteelModelChanges modelChanges = null;
			// there are no changes with that model
			if (!_modelsChanges.TryGetValue(strModelId, out modelChanges))
			{
				// 1. there are no changes for that one, we will make the entry valid
				// we need to add that document id to be tracked
				modelChanges = new SteelModelChanges();
				_modelsChanges.Add(strModelId, modelChanges);
			}
			modelChanges.AddNewItems(items);
		}
		internal void AddErasedItem(object caller, string strModelId, string strHandle, Guid itemUid)
		{
			SCAssert.Assert(caller != null && caller is SteelDwgServices,
					"You might be trying to call this method illegally and potentially break work-sharing or something else.");
			SteelModelChanges modelChanges = null;
			// there are no changes with that model
			if (!_modelsChanges.TryGetValue(strModelId, out modelChanges))
			{
				// 1. there are no changes for that one, we will make the entry valid
				// we need to add that document id to be tracked
				modelChanges = new SteelModelChanges();
				_modelsChanges.Add(strModelId, modelChanges);
			}
			modelChanges.AddErasedItem(strHandle, itemUid);
		}

		internal void AddWarning(object caller, string strModelId, ElementId id, FailureDefinitionId failure)
		{
			// Unlike the change methods, the caller is not checked here.
			WarningsChanges warningsChanges = null;
			// there are no changes with that model
			if (!_modelsWarningsChanges.TryGetValue(strModelId, out warningsChanges))
			{
				// 1. there are no changes for that one, we will make the entry valid
				// we need to add that document id to be tracked
				warningsChanges = new WarningsChanges();
				_modelsWarningsChanges.Add(strModelId, warningsChanges);
			}
			warningsChanges.AddWarning(id, failure);
		}

		internal void RemoveWarnings(object caller, Document doc, ElementId id)
		{
			SteelAttDocument satt = SteelModelManager.Instance.GetAttachments(doc);
			if (satt != null && satt.ExtModelId != null)
			{
				WarningsChanges warningsChanges = null;
				// there are no changes with that model
				if (!_modelsWarningsChanges.TryGetValue(satt.ExtModelId, out warningsChanges))
				{
					// 1. there are no changes for that one, we will make the entry valid
					// we need to add that document id to be tracked
					warningsChanges = new WarningsChanges();
					_modelsWarningsChanges.Add(satt.ExtModelId, warningsChanges);
				}
				warningsChanges.RemoveWarnings(doc, id);
			}
		}

		internal void IntegrateAndResetChanges(SteelAttDocument eat)
		{
			if (eat == null)
			{
				SCAssert.Assert(false, "The external attachment is null !" );
				return;
			}
			if (string.IsNullOrWhiteSpace(eat.ExtModelId))
			{
				SCAssert.Assert(false, "Bad model id");
				return;
			}

			string modelId = eat.ExtModelId;
			
			SteelModelChanges modelChanges = null;
			// get the changes of the document which will be synced
			if (_modelsChanges.TryGetValue(modelId, out modelChanges))
			{
				// Changes are kept in the attachment only for workshared or cloud models; for
				// others they are just discarded.
				if (eat.RvtDoc.IsWorkshared || eat.RvtDoc.IsModelInCloud)
				{
					if (eat.ModelChanges == null)
						eat.ModelChanges = new SteelModelChangesIncrement();

					eat.ModelChanges.AddChanges(modelChanges);
				}

				// Warnings are cleared together with the changes, but only when the model had
				// changes recorded.
				_modelsChanges.Remove(modelId);
				_modelsWarningsChanges.Remove(modelId);
			}
		}

		internal void ClearChanges(Document doc)
		{
			var satt = SteelModelManager.Instance.GetAttachments(doc);
			if (satt != null && satt.ExtModelId != null)
			{
				_modelsChanges.Remove(satt.ExtModelId);
				_modelsWarningsChanges.Remove(satt.ExtModelId);
			}
		}

		internal void ClearWarnings(Document doc)
		{
			var satt = SteelModelManager.Instance.GetAttachments(doc);
			if (satt != null && satt.ExtModelId != null)
			{
				_modelsWarningsChanges.Remove(satt.ExtModelId);
			}
		}

		internal void ClearChanges(string strModelId)
		{
			_modelsChanges.Remove(strModelId);
			_modelsWarningsChanges.Remove(strModelId);
		}

		/// <summary>
		/// False when the model has no entry; an existing entry may still hold no changes.
		/// </summary>
		internal bool AnyChanges(string strModelId)
		{
			bool retVal = false;
			SteelModelChanges modelChanges = null;
			// there are no changes with that model
			if (_modelsChanges.TryGetValue(strModelId, out modelChanges))
			{
				retVal = modelChanges.AnyChanges();
			}

			return retVal;
		}
	}
}
