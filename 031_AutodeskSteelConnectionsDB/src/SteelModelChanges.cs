/*
 * Tracks which items changed, were added or were erased, each keyed by handle and mapped to a
 * Guid, and records handle transfers in which one Guid moves from an old handle to a new one. The
 * Add methods keep the three sets consistent with each other: a new handle absorbs later changes,
 * erasing a new handle cancels it rather than recording an erase, and an erased handle is not
 * marked changed. Normalize then turns each recorded transfer into a change on the new handle and
 * clears the transfer state.
 */
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.SteelConnectionsDB
{
  internal class SteelModelChanges
  {
    internal IReadOnlyDictionary<string, System.Guid> ChangedItems
    {
      get { return _changedItems; }
    }

    internal IReadOnlyDictionary<string, System.Guid> NewItems
    {
      get { return _newItems; }
    }

    internal IReadOnlyDictionary<string, System.Guid> ErasedItems
    {
      get { return _erasedItems; }
    }

    /// <summary>
    /// Unlike the three sets above, this exposes the live mutable dictionary.
    /// </summary>
    internal IDictionary<System.Guid, HandleTransfer> TransferredItems
    {
      get { return _transferredItems; }
    }

    internal SteelModelChanges()
    {
      _changedItems = new Dictionary<string, System.Guid>();
      _newItems = new Dictionary<string, System.Guid>();
      _erasedItems = new Dictionary<string, System.Guid>();
      _transferredItems = new Dictionary<System.Guid, HandleTransfer>();
      _transferredItemsOldHandleNewUid = new Dictionary<string, System.Guid>();
    }

    internal SteelModelChanges(SteelModelChanges other)
    {
      SetFrom(other);
    }

    /// <summary>
    /// Copies every dictionary and clones each HandleTransfer, so later ItemTransferred updates
    /// here do not alter other; a null other resets all five to empty.
    /// </summary>
    internal void SetFrom(SteelModelChanges other)
    {
      if(other != null)
      {
        _changedItems = new Dictionary<string, System.Guid>(other._changedItems);
        _newItems = new Dictionary<string, System.Guid>(other._newItems);
        _erasedItems = new Dictionary<string, System.Guid>(other._erasedItems);
        _transferredItems = other._transferredItems.ToDictionary(kv => kv.Key,
          kv => new HandleTransfer() { oldHandle = kv.Value.oldHandle, newHandle = kv.Value.newHandle });
        _transferredItemsOldHandleNewUid = new Dictionary<string, System.Guid>(other._transferredItemsOldHandleNewUid);
      }
      else
      {
        _changedItems = new Dictionary<string, System.Guid>();
        _newItems = new Dictionary<string, System.Guid>();
        _erasedItems = new Dictionary<string, System.Guid>();
        _transferredItems = new Dictionary<System.Guid, HandleTransfer>();
        _transferredItemsOldHandleNewUid = new Dictionary<string, System.Guid>();
      }
    }

    /// <summary>
    /// Precondition: each transfer's old handle is erased and its new handle is new. For example,
    /// Guid U moved from "A" to "B" with erased["A"] and new["B"] ends as changed["B"]=U. If the
    /// new entry is missing, the erase of "A" is still removed.
    /// </summary>
    internal void Normalize()
    {
      foreach(var kv in _transferredItems)
      {
        System.Guid uid = kv.Key;
        string strOldHandle = kv.Value.oldHandle;
        string strNewHandle = kv.Value.newHandle;

        if(_erasedItems.ContainsKey(strOldHandle))
        {
          _erasedItems.Remove(strOldHandle);

          if(_newItems.ContainsKey(strNewHandle))
          {
            _newItems.Remove(strNewHandle);
            _changedItems[strNewHandle] = uid;
          }
          else
          {
            SCAssert.Assert(false, "We lost a new / transferred item", null, "Steel Connections",
                            "", SCB.LINE, SCB.FILE);
          }
        }
        else
        {
          SCAssert.Assert(false, "We lost an erased / transferred item", null, "Steel Connections",
                          "", SCB.LINE, SCB.FILE);
        }
      }

      _transferredItems.Clear();
      _transferredItemsOldHandleNewUid.Clear();
    }

    /// <summary>
    /// Repeated transfers of one Guid are chained: A→B followed by B→C leaves one record A→C, and
    /// the assert checks that the incoming old handle is the current new handle.
    /// </summary>
    internal void ItemTransferred(string strOldHandle, string strNewHandle, System.Guid uid)
    {
      if(_transferredItems.TryGetValue(uid, out HandleTransfer ht))
      {
        SCAssert.Assert(ht.newHandle == strOldHandle, "Unexpected transferred item", null, "Steel Connections",
                            "", SCB.LINE, SCB.FILE);

        ht.newHandle = strNewHandle;
      }
      else
      {
        _transferredItems.Add(uid, new HandleTransfer() { oldHandle = strOldHandle, newHandle = strNewHandle });
        // Only the first old handle of a chain is indexed here.
        _transferredItemsOldHandleNewUid[strOldHandle] = uid;
      }
    }

    /// <summary>
    /// Drops the transfer only when strHandle matches either its old or its new handle.
    /// </summary>
    void RemoveTransferInfo(System.Guid uid, string strHandle)
    {
      if(_transferredItems.TryGetValue(uid, out HandleTransfer ht))
      {
        if((ht.newHandle == strHandle) || (ht.oldHandle == strHandle))
        {
          _transferredItems.Remove(uid);
          _transferredItemsOldHandleNewUid.Remove(ht.oldHandle);
        }
      }
      else
      {
        SCAssert.Assert(false, "Inconsistent transfer information??", null, "Steel Connections",
                        "", SCB.LINE, SCB.FILE);
      }
    }

    /// <summary>
    /// A handle already in the new set stays new with the updated uid instead of being marked
    /// changed.
    /// </summary>
    internal void AddChangedItem(string strHandle, System.Guid uid)
    {
      bool bAdd = true;

      if(_newItems.ContainsKey(strHandle))
      {
        _newItems[strHandle] = uid; // update uid
        bAdd = false;
      }

      if(_erasedItems.ContainsKey(strHandle))
      {
        // it can happen for joints that have laminations
        // changed twice, erased once
        bAdd = false; 
      }

      if(bAdd)
      {
        // Indexer assignment, so repeated changes keep only the latest uid.
        _changedItems[strHandle] = uid;
      }
    }

    /// <summary>
    /// A pending change on the same handle is folded into the new entry; if the handle is already
    /// new, the first uid is kept.
    /// </summary>
    internal void AddNewItem(string strHandle, System.Guid uid)
    {
      bool bAdd = true;

      if(_changedItems.Keys.Contains(strHandle))
      {
        _changedItems.Remove(strHandle);
      }

      if(_erasedItems.Keys.Contains(strHandle))
      {
        SCAssert.Assert(false, "How could an item be new after it was erased??", null, "Steel Connections",
                        "", SCB.LINE, SCB.FILE);
        bAdd = false;
      }

      if(bAdd && !_newItems.ContainsKey(strHandle))
        _newItems.Add(strHandle, uid);
    }

    /// <summary>
    /// Uses Add, so a handle that is already new throws, and it skips the cross-set checks of
    /// AddNewItem.
    /// </summary>
    internal void AddNewItems(Dictionary<string, System.Guid> items)
    {
      foreach(var item in items)
      {
        _newItems.Add(item.Key, item.Value);
      }
    }

    /// <summary>
    /// Erasing a handle that is new in this set cancels it and records no erase, since the item
    /// never existed before.
    /// </summary>
    internal void AddErasedItem(string strHandle, System.Guid uid)
    {
      if(_changedItems.Keys.Contains(strHandle))
      {
        _changedItems.Remove(strHandle);
      }

      if(_newItems.Keys.Contains(strHandle))
      {
        _newItems.Remove(strHandle);
        // The new handle came from a transfer, so the transfer is dropped. If the old handle is
        // still marked erased, its erase entry is pointed at this uid.
        if(_transferredItems.TryGetValue(uid, out HandleTransfer ht))
        {
          RemoveTransferInfo(uid, strHandle);

          if(_erasedItems.ContainsKey(ht.oldHandle))
          {
            _erasedItems[ht.oldHandle] = uid;
          }
        }
        else
        {
          // The handle is the old end of a transfer made under a different Guid, so that transfer
          // is discarded too.
          if(_transferredItemsOldHandleNewUid.TryGetValue(strHandle, out System.Guid oldUid))
          {
            RemoveTransferInfo(oldUid, strHandle);
            _transferredItemsOldHandleNewUid.Remove(strHandle);
          }
        }
      }
      else
      {
        _erasedItems[strHandle] = uid;
      }
    }

    internal bool AnyChanges()
    {
      // Transfers alone do not count; they only matter once Normalize folds them in.
      return _changedItems.Any() || _newItems.Any() || _erasedItems.Any();
    }

    internal void RemoveErasedItem(string strHandle)
    {
      _erasedItems.Remove(strHandle);
    }

    internal void RemoveNewItem(string strHandle)
    {
      _newItems.Remove(strHandle);
    }

    /// <summary>
    /// A Guid that appears in several sets is returned once.
    /// </summary>
    internal HashSet<System.Guid> GetChangedIds()
    {
      HashSet<System.Guid> ids = new HashSet<System.Guid>();

      ids.UnionWith(_newItems.Values);
      ids.UnionWith(_erasedItems.Values);
      ids.UnionWith(_changedItems.Values);

      return ids;
    }

    /// <summary>
    /// Mutable on purpose: ItemTransferred rewrites newHandle in place.
    /// </summary>
    internal class HandleTransfer
    {
      public string oldHandle;
      public string newHandle;

    };

    Dictionary<string, System.Guid> _changedItems;
    Dictionary<string, System.Guid> _newItems;
    Dictionary<string, System.Guid> _erasedItems;
    /// <summary>
    /// Keyed by the transferred item's Guid.
    /// </summary>
    Dictionary<System.Guid, HandleTransfer> _transferredItems;
    /// <summary>
    /// Reverse index from a transfer's first old handle to its Guid, used when that handle is later
    /// erased.
    /// </summary>
    Dictionary<string, System.Guid> _transferredItemsOldHandleNewUid;
  };
}
