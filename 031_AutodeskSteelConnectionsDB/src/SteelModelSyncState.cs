/*
 * Keeps one sync-state object per Revit document in a static dictionary, plus two pending states,
 * one for a host document and one for a linked document, while that document is still opening.
 * Instance returns the registered state; if there is none, it falls back to the pending state when
 * DuringLinkProjectOpen or DuringOpen is set, and otherwise to a fresh object that is never
 * registered. DocumentOpened later moves the pending state into the dictionary, and Remove drops a
 * host together with the linked documents listed in its state. Each instance carries per-document
 * flags, queued handles, element GUIDs and connection ids, and the DWG upgrader GUIDs recorded per
 * document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.SteelConnections.ASRvtFamilyMapping;
using Autodesk.SteelConnectionsUtilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.SteelConnectionsDB
{
  internal class SteelModelSyncState
  {
    internal FamilyMappingUtils MappingUtils { get; private set; }
    private Document RvtDoc { get; set; }

    /// <summary>
    /// Returns null for a null or unregistered document. If the dictionary lookup throws, entries
    /// whose documents are no longer valid are pruned and the lookup is retried once; a second
    /// failure only asserts and still returns null.
    /// </summary>
    public static SteelModelSyncState GetState(Document doc)
    {
      SteelModelSyncState state = null;
      if (doc != null)
      {
        bool bRemoveInvalidStates = false;
        try
        {
          _states.TryGetValue(doc, out state);
        }
        catch (Exception)
        {
          // if the doc is invalid, the lookup in the dictionary may throw
          // try to remove all invalid entries and then look again
          RemoveInvalidStatesEntries();
          bRemoveInvalidStates = true;
        }

        // do not do this inside a catch statement since nested exceptions arise
        if (bRemoveInvalidStates)
        {
          try
          {
            _states.TryGetValue(doc, out state);
          }
          catch (Exception e)
          {
            SCAssert.Assert(false, e);
          }
        }
      }

      return state;
    }

    /// <summary>
    /// Fallbacks are tried in order: the linked pending state, then the host pending state, then a
    /// new object. The new object is not added to _states and its RvtDoc is unset, so anything
    /// stored on it is lost after the call.
    /// </summary>
    internal static SteelModelSyncState Instance(Document doc)
    {
      SteelModelSyncState state = GetState(doc);

      if(state == null && DuringLinkProjectOpen && doc.IsLinked)
      {
        if (_stateForLinkedDocBeingOpened == null)
        {
          _stateForLinkedDocBeingOpened = new SteelModelSyncState();
        }
        state = _stateForLinkedDocBeingOpened;
      }

      if(state == null && DuringOpen && doc.IsLinked == false)
      {
        if (_stateForDocBeingOpened == null)
        {
          _stateForDocBeingOpened = new SteelModelSyncState();
        }
        state = _stateForDocBeingOpened;
      }

      if (state == null)
      {
        if (!DuringClose)
        {
          // In the case of paste from one file to another, a new document is being opened while the DoOnProjectOpen() method is not invoked
          // Just report an assert in a version which is not a release, else report nothing
          SCAssert.Assert(false, "Trying to access non-existing state for document " );

        }

        // Return an empty state so we don't break anything
        state = new SteelModelSyncState();
      }

      return state;
    }

    internal static void Remove(Document doc)
    {
      // Linked documents are removed before the host, because the link list is read from the
      // host's state; if that state is gone, only the document's own entry is removed.
      SteelModelSyncState state = GetState(doc);
      // GetLinkedProjects may run a collector over the host on its first call; after that it
      // returns the cached set.
      HashSet<Document> linkedDocs = state != null ? state.GetLinkedProjects() : new HashSet<Document>();
      foreach (Document linkedDoc in linkedDocs)
      {
        _states.Remove(linkedDoc);
      }

      _states.Remove(doc);
    }

    internal static bool HasStateFor(Document doc)
    {
      return _states.ContainsKey(doc);
    }

    /// <summary>
    /// Does nothing when a state already exists, so repeated calls for the same document leave one
    /// entry.
    /// </summary>
    internal static void Add(Document doc)
    {
      SteelModelSyncState state = GetState(doc);

      if (state == null)
      {
        state = new SteelModelSyncState();
        state.RvtDoc = doc;
        _states.Add(doc, state);
      }
    }

    /// <summary>
    /// The pending state is registered with its RvtDoc set, so flags and queues gathered before the
    /// document existed carry over. The linked slot is used only for linked documents in the
    /// primary process; every other case goes through the host slot, which is then cleared.
    /// </summary>
    internal static void DocumentOpened(Document doc)
    {
      if (HasStateFor(doc) == true)
      {
        return;
      }

      if (Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().IsPrimaryProcess() == true && doc.IsLinked == true)
      {
        if (HasStateFor(doc) == true)
        {
          string sDocumentTitle = doc.Title;
          SCAssert.Assert(false, "Newly opened linked document " + sDocumentTitle + " already has a state");
        }
        else
        {
          if (_stateForLinkedDocBeingOpened != null)
          {
            _stateForLinkedDocBeingOpened.RvtDoc = doc;
            _states.Add(doc, _stateForLinkedDocBeingOpened);
          }
          else
            Add(doc);
        }
        _stateForLinkedDocBeingOpened = null;
      }
      else
      {
        if (HasStateFor(doc) == true)
        {
          string sDocumentTitle = doc.Title;
          SCAssert.Assert(false, "Newly opened document " + sDocumentTitle + " already has a state");
        }
        else
        {
          if (_stateForDocBeingOpened != null)
          {
            _stateForDocBeingOpened.RvtDoc = doc;
            _states.Add(doc, _stateForDocBeingOpened);
          }
          else
            Add(doc);
        }
        _stateForDocBeingOpened = null;
      }
    }

    /// <summary>
    /// Drops the pending object without registering it, so the next Instance call during an open
    /// creates a new one.
    /// </summary>
    internal static void ResetStateForDocBeingOpened(bool isLinkedDoc)
    {
      if(isLinkedDoc)
      {
        _stateForLinkedDocBeingOpened = null;
      }
      else
      {
        _stateForDocBeingOpened = null;
      }
    }

    // To stop the infinite loop in sync
    internal HashSet<Guid> ElementsToIgnoreEventsFor { get; set; }
    /// <summary>
    /// Per-document flags; ResetState clears only some of them.
    /// </summary>
    internal bool DuringCopy { get; set; }
    internal bool DuringPaste { get; set; }
    internal bool DuringDragging { get; set; }
    internal bool ForceSyncExecution { get; set; }
    internal bool DuringSCHUpgrade { get; set; }

    /// <summary>
    /// DuringOpen, DuringLinkProjectOpen and DuringClose are static and shared by every document,
    /// not stored per instance.
    /// </summary>
    internal static bool DuringOpen
    {
      get { return _bDuringOpen; }
      set { _bDuringOpen = value; }
    }

    internal static bool DuringLinkProjectOpen
    {
      get { return _bDuringLinkProjectOpen; }
      set { _bDuringLinkProjectOpen = value; }
    }

    internal static bool DuringClose
    {
      get { return _bDuringClose; }
      set { _bDuringClose = value; }
    }

    /// <summary>
    /// Returns null for a GUID that has no entry in the upgrader map.
    /// </summary>
    internal static Action<Document> GetUpgraderMethod(Guid uid)
    {
      if (_mapRvtUpgraderGuid2Upgrader.ContainsKey(uid) == true)
      {
        return _mapRvtUpgraderGuid2Upgrader[uid];
      }
      return null;
    }

    internal bool DuringAddEnts { get; set; }
    internal bool DuringSTC { get; set; }
    /// <summary>
    /// Handles queued for delayed processing; the add method skips null, empty and duplicate
    /// handles.
    /// </summary>
    HashSet<string> _delayedObjects = new HashSet<string>();
    private HashSet<Guid> _elementIdsRequiringRefresh = new HashSet<Guid>();
    private HashSet<ElementId> _connIdsRequiringRefresh = new HashSet<ElementId>();
    private Dictionary<Document, IList<Guid>> _upgraders = new Dictionary<Document, IList<Guid>>();
    HashSet<string> _updateObjects = new HashSet<string>();
    HashSet<Guid> _changesFromAS = new HashSet<Guid>();
    private HashSet<RevitLinkInstance> _linkInstances = new HashSet<RevitLinkInstance>();
    private HashSet<Document> _linkedDocuments;
    private SteelModelSyncState()
    {
      ElementsToIgnoreEventsFor = new HashSet<Guid>();
      DuringCopy = false;
      DuringPaste = false;
      DuringAddEnts = false;
      DuringSTC = false;
      DuringSCHUpgrade = false;
      ForceSyncExecution = false;
      MappingUtils = new FamilyMappingUtils();
    }
    internal void AddDelayedObject(string handle)
    {
      if (!String.IsNullOrEmpty(handle) && !_delayedObjects.Contains(handle))
      {
        _delayedObjects.Add(handle);
      }
    }

    /// <summary>
    /// Builds a new list on each read, so later changes to the set do not show in it; the HashSet
    /// gives no defined order.
    /// </summary>
    internal IReadOnlyList<string> DelayedObjects {  get { return _delayedObjects.ToList(); } }

    internal void ClearDelayedObjects()
    {
      _delayedObjects.Clear();
    }

    /// <summary>
    /// Stores the caller's set itself, not a copy, so ClearChangesFromAS later empties that same
    /// caller-owned set.
    /// </summary>
    internal void SetChangesFromAS(HashSet<Guid> objects)
    {
      _changesFromAS = objects;
    }

    internal HashSet<Guid> ChangesFromAS {  get { return _changesFromAS; } }

    internal void ClearChangesFromAS()
    {
      _changesFromAS.Clear();
    }

    internal void AddUpdateObject(string handle)
    {
      if (!String.IsNullOrEmpty(handle) && !_updateObjects.Contains(handle))
      {
        _updateObjects.Add(handle);
      }
    }

    internal IReadOnlyList<string> UpdateObjects { get { return _updateObjects.ToList(); } }

    internal void ClearUpdateObjects()
    {
      _updateObjects.Clear();
    }

    internal virtual void AddElementIdRequiringRefresh(Guid uid)
    {
      _elementIdsRequiringRefresh.Add(uid);
    }

    /// <summary>
    /// Hands out the live set; whatever the caller adds or removes changes this state directly.
    /// </summary>
    internal virtual HashSet<Guid> GetElementIdsRequiringRefresh()
    {
      return _elementIdsRequiringRefresh;
    }

    internal virtual HashSet<ElementId> GetConnectionIdsRequiringRefresh()
    {
      return _connIdsRequiringRefresh;
    }

    internal void ClearElementsRequiringRefresh()
    {
      _elementIdsRequiringRefresh.Clear();
      _connIdsRequiringRefresh.Clear();
    }

    /// <summary>
    /// Records the id only while the static DuringOpen flag is set. It returns true whenever it
    /// records, even if the id was already present.
    /// </summary>
    internal bool AddConnectionIdRequiringRefresh(ElementId connId)
    {
      bool bAdded = false;
      if (DuringOpen == true)
      {
        bAdded = true;
        _connIdsRequiringRefresh.Add(connId);  // only add connection ids here to support existing models that had a plate connection with no fittings - these connections can no longer be created
      }
      return bAdded;
    }



    /// <summary>
    /// When nothing is registered, the new empty list is not stored, so adding to it registers
    /// nothing; AddDwgUpgrader must be used for that. On the exception path, the result is null if
    /// the document is no longer found after pruning.
    /// </summary>
    internal IList<Guid> GetUpgraders(Document doc)
    {
      IList<Guid> upgraderGuids = null;
      if (_upgraders != null)
      {
        try
        {
          if (_upgraders.TryGetValue(doc, out upgraderGuids) == false)
          {
            upgraderGuids = new List<Guid>();
          }
        }
        catch (System.Exception e)
        {
          SCAssert.Assert(false, e);
          RemoveInvalidDocDWGUpgraders();
          _upgraders.TryGetValue(doc, out upgraderGuids);
        }
      }

      return upgraderGuids;
    }

    /// <summary>
    /// Invalid or null documents are ignored. The list is written back under the document, so a
    /// first upgrader creates the entry; a GUID already in the list is not added again.
    /// </summary>
    internal void AddDwgUpgrader(Document doc, Guid upgraderGuid)
    {
      if (doc is null || !doc.IsValidObject)
        return;
      if (_upgraders != null)
      {
        IList<Guid> upgraderGuids = null;
        try
        {
          if (_upgraders.TryGetValue(doc, out upgraderGuids) == false)
          {
            upgraderGuids = new List<Guid>();
          }
        }
        catch (System.Exception e)
        {
          SCAssert.Assert(false, e);
          RemoveInvalidDocDWGUpgraders();
          _upgraders.TryGetValue(doc, out upgraderGuids);
        }

        if (upgraderGuids != null && upgraderGuids.Contains(upgraderGuid) == false)
        {
          upgraderGuids.Add(upgraderGuid);
          _upgraders[doc] = upgraderGuids;
        }
      }
    }

    internal void ClearUpgraders(Document doc)
    {
      _upgraders.Remove(doc);
    }

    /// <summary>
    /// DuringPaste, DuringDragging, DuringAddEnts, the handle and refresh queues and the upgraders
    /// are left as they are.
    /// </summary>
    internal void ResetState()
    {
      ElementsToIgnoreEventsFor.Clear();
      DuringCopy = false;
      DuringSTC = false;
      DuringSCHUpgrade = false;
      ForceSyncExecution = false;
    }

    /// <summary>
    /// Builds a new dictionary instead of removing entries during enumeration, which would throw.
    /// The two pending states are untouched.
    /// </summary>
    internal static void RemoveInvalidStatesEntries()
    {
      Dictionary<Document, SteelModelSyncState> newStates = new Dictionary<Document, SteelModelSyncState>();
      foreach (KeyValuePair<Document, SteelModelSyncState> pair in _states)
      {
        if (pair.Key.IsValidObject == true)
        {
          newStates.Add(pair.Key, pair.Value);
        }
      }

      _states = newStates;
    }

    /// <summary>
    /// Same pruning as for states, applied to this instance's upgrader map.
    /// </summary>
    internal void RemoveInvalidDocDWGUpgraders()
    {
      Dictionary<Document, IList<Guid>> newUpgraders = new Dictionary<Document, IList<Guid>>();
      foreach (KeyValuePair<Document, IList<Guid>> pair in _upgraders)
      {
        if (pair.Key.IsValidObject == true)
        {
          newUpgraders.Add(pair.Key, pair.Value);
        }
      }

      _upgraders = newUpgraders;
    }

    /// <summary>
    /// The result is computed once and cached; nothing in this class clears _linkedDocuments, so
    /// links added later are not picked up. It queries RvtDoc, which is only set for states created
    /// by Add or registered by DocumentOpened.
    /// </summary>
    internal HashSet<Document> GetLinkedProjects()
    {
      if (_linkedDocuments != null)
      {
        return _linkedDocuments;
      }

      _linkedDocuments = new HashSet<Document>();
      var linkedDocuments = new FilteredElementCollector(RvtDoc);

      if (linkedDocuments == null)
      {
        return _linkedDocuments;
      }

      // OfClass narrows the collector in place, so the Cast below sees only RevitLinkInstance
      // elements.
      linkedDocuments.OfClass(typeof(RevitLinkInstance));

      List<RevitLinkInstance> link_list = linkedDocuments.Cast<RevitLinkInstance>().ToList();

      foreach (RevitLinkInstance link_instance in link_list)
      {
        if (link_instance != null)
        {
          // A link that is not loaded returns no document and is skipped.
          Document link_doc = link_instance.GetLinkDocument();
          if (link_doc != null)
          {
            _linkedDocuments.Add(link_doc);
          }
        }
      }

      return _linkedDocuments;
    }

    internal HashSet<RevitLinkInstance> GetRevitLinkInstances()
    {
      return _linkInstances;
    }

    /// <summary>
    /// Accepts instances only on a state whose own document is linked, and only those whose link
    /// document is that same document; a mismatch only asserts.
    /// </summary>
    internal void AddRevitLinkInstance(RevitLinkInstance linkInstance)
    {
      if (RvtDoc.IsLinked == false || linkInstance == null)
      {
        return;
      }

      if (RvtDoc.Equals(linkInstance.GetLinkDocument()))
      {
        _linkInstances.Add(linkInstance);
      }
      else
      {
        SCAssert.Assert(false, "Trying to add an invalid link instance for the linked document!");
      }
    }

    /// <summary>
    /// Hold states created by Instance during an open, until DocumentOpened or
    /// ResetStateForDocBeingOpened takes them out.
    /// </summary>
    static SteelModelSyncState _stateForDocBeingOpened = null;
    static SteelModelSyncState _stateForLinkedDocBeingOpened = null;
    static Dictionary<Document, SteelModelSyncState> _states = new Dictionary<Document, SteelModelSyncState>();
    static bool _bDuringOpen = false;
    // Sometimes the OnProjectLoading/OnProjectLoaded are not called when model is open and you load a linked model
    // DuringLinkProjectOpen logic should not be reposnsible for forcing a refresh logic -> use DuringOpen instead
    // We need DuringLinkProjectOpen logic to store a "state" instance for the model which needs updation
    static bool _bDuringLinkProjectOpen = false;
    static bool _bDuringClose = false;
    // dictionary that holds the id of a revit elements upgrader and the upgrader method
    // this was used in the 19 - it should be only used for existing projects to add upgrade logic after the product has shipped
    internal static Dictionary<Guid, Action<Document>> _mapRvtUpgraderGuid2Upgrader = new Dictionary<Guid, Action<Document>>()
    {
      { Guid.Parse("02EB4DCA-B394-4286-A993-49EA41587136"), DwgUpgraders.UpgradeGraphicsCache_HoleBodiesTags },
      { Guid.Parse("D12D1707-C22A-4D80-98B3-F831E217F1AA"), DwgUpgraders.UpgradeStructuralConnectionType_SaveParams },
      { Guid.Parse("84D4BD40-9958-4BEB-B9AF-DA8AA9340820"), DwgUpgraders.UpgradeGraphicsCache_PlateAddCenterlines },
      { Guid.Parse("EC1F7D61-FA39-477A-ADF4-9C979825E346"), DwgUpgraders.UpgradeASObjectsMaterials_CorrectUnlinkedRvtASMaterials },
      { Guid.Parse("2EE875A7-0527-45B4-823F-E9E986EA289D"), DwgUpgraders.UpgradeStructuralConnectionsWithUserDefinedPoints }
    };
  }
}
