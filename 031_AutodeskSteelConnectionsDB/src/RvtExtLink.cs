/*
 * Maps between document element ids, steel-model Guids and steel handles (strings), in each
 * direction. Handles always go through the attached database's UidDictionary, which is fetched
 * lazily from SteelModelManager's attachments for the document. The element-id side comes from the
 * document through SteelElementProperties in RvtExtLink_Std, or from a fixed Guid-to-ElementId map
 * in RvtExtLink_Frozen. A handle-to-element lookup chains the two: handle to Guid, then Guid to
 * element id. The frozen link refuses link removal.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// The link between a document's elements and the objects of its attached steel model: element
    /// ids, steel unique ids and steel handles, each found from the others.
    /// </summary>
    internal interface RvtExtLink
    {
        /// <summary>
        /// Both implementations fetch this on first use and return null when the document has no
        /// steel attachment, so callers check it before use.
        /// </summary>
        AdvanceSteel.ExternalDb.UidDictionary ExtUidDictionary { get; }
        /// <summary>
        /// Removal only acts in the document-backed link; the frozen link reports every call
        /// through SCAssert and changes nothing.
        /// </summary>
        void RemoveLink(Autodesk.Revit.DB.ElementId rvtId);
        void RemoveLink(System.Guid uid);
        void RemoveLinks(IEnumerable<Autodesk.Revit.DB.ElementId> ids);
        void RemoveLinks(IEnumerable<System.Guid> uids);
        /// <summary>
        /// Where a lookup chain breaks inside this code (no dictionary, empty Guid, missing map
        /// entry), the result falls back to an empty handle, Guid.Empty or InvalidElementId.
        /// </summary>
        string GetExtHandle(Autodesk.Revit.DB.ElementId rvtId);
        string GetExtHandle(System.Guid extUid);
        Autodesk.Revit.DB.ElementId GetRevitId(string strHandle);
        Autodesk.Revit.DB.ElementId GetRevitId(System.Guid uid);
        System.Guid GetExtUniqueId(string strHandle);
        System.Guid GetExtUniqueId(Autodesk.Revit.DB.ElementId rvtId);
        IEnumerable<System.Guid> GetAllExternalIds();
    }

    /// <summary>
    /// Standard implementation, based on UID sent via element parameter
    /// </summary>
    internal class RvtExtLink_Std : RvtExtLink
    {
        /// <summary>
        /// Filled lazily by ExtUidDictionary from the document's steel attachment.
        /// </summary>
        AdvanceSteel.ExternalDb.UidDictionary _asUidDict = null;
        Autodesk.Revit.DB.Document _rvtDoc;

        /// <summary>
        /// Setting this after ExtUidDictionary has been read does not replace the dictionary cached
        /// for the earlier document.
        /// </summary>
        internal Autodesk.Revit.DB.Document RvtDoc
        {
            get { return _rvtDoc; }
            set { _rvtDoc = value; }
        }
        public AdvanceSteel.ExternalDb.UidDictionary ExtUidDictionary
        {
            get
            {
                if (_asUidDict == null)
                {
                    // Without an attachment the assert fires and null is returned while the cache
                    // stays empty, so the next access tries again.
                    SteelAttDocument att = SteelModelManager.Instance.GetAttachments(RvtDoc);
                    if (att != null)
                    {
                        _asUidDict = att.Db.getUidDictionary();
                    }
                    else
                        SCAssert.Assert(false, "AS dictionary does not work without a valid database");
                }
                return _asUidDict;
            }
        }
        internal RvtExtLink_Std(Autodesk.Revit.DB.Document doc)
        {
            _rvtDoc = doc;
        }
        /// <summary>
        /// The link is held in the document's steel element properties, so removal goes through
        /// SteelElementProperties; this code leaves the UidDictionary untouched.
        /// </summary>
        public void RemoveLink(Autodesk.Revit.DB.ElementId rvtId)
        {
            Autodesk.Revit.DB.Steel.SteelElementProperties.RemoveLink(RvtDoc, rvtId);
        }
        public void RemoveLink(System.Guid uid)
        {
            Autodesk.Revit.DB.Steel.SteelElementProperties.RemoveLink(RvtDoc, uid);
        }
        /// <summary>
        /// Removes entries one at a time through the single-id overload; an empty sequence does
        /// nothing.
        /// </summary>
        public void RemoveLinks(IEnumerable<Autodesk.Revit.DB.ElementId> ids)
        {
            foreach (Autodesk.Revit.DB.ElementId id in ids)
            {
                RemoveLink(id);
            }
        }
        public void RemoveLinks(IEnumerable<System.Guid> uids)
        {
            foreach (System.Guid uid in uids)
            {
                RemoveLink(uid);
            }
        }
        /// <summary>
        /// Two steps: element id to steel Guid through the element's properties, then Guid to
        /// handle through the dictionary. An empty Guid stops the chain before the dictionary is
        /// touched, so an unlinked element gives an empty handle.
        /// </summary>
        public string GetExtHandle(Autodesk.Revit.DB.ElementId rvtId)
        {
            string extHandle = "";
            System.Guid extUid = Autodesk.Revit.DB.Steel.SteelElementProperties.GetExternalId(RvtDoc, rvtId);
            if (extUid != System.Guid.Empty && ExtUidDictionary != null)
            {
                extHandle = ExtUidDictionary.GetHandle(extUid);
            }
            return extHandle;
        }
        public string GetExtHandle(System.Guid extUid)
        {
            string extHandle = "";
            if (ExtUidDictionary != null)
            {
                extHandle = ExtUidDictionary.GetHandle(extUid);
            }
            return extHandle;
        }
        /// <summary>
        /// Reverse of GetExtHandle: handle to Guid through the dictionary, then Guid to element id
        /// through the document. An unknown handle gives Guid.Empty, which is not passed on, so the
        /// result stays InvalidElementId.
        /// </summary>
        public Autodesk.Revit.DB.ElementId GetRevitId(string strHandle)
        {
            Autodesk.Revit.DB.ElementId revitId = Autodesk.Revit.DB.ElementId.InvalidElementId;
            if (ExtUidDictionary != null)
            {
                System.Guid uid = ExtUidDictionary.GetUid(strHandle);
                if (uid != System.Guid.Empty)
                {
                    revitId = Autodesk.Revit.DB.Steel.SteelElementProperties.GetRevitId(RvtDoc, uid);
                }
            }
            return revitId;
        }
        public Autodesk.Revit.DB.ElementId GetRevitId(System.Guid uid)
        {
            Autodesk.Revit.DB.ElementId revitId = Autodesk.Revit.DB.ElementId.InvalidElementId;
            revitId = Autodesk.Revit.DB.Steel.SteelElementProperties.GetRevitId(RvtDoc, uid);
            return revitId;
        }
        /// <summary>
        /// Only the dictionary is consulted, not the document.
        /// </summary>
        public System.Guid GetExtUniqueId(string strHandle)
        {
            System.Guid uidUnique = System.Guid.Empty;
            if (ExtUidDictionary != null)
            {
                uidUnique = ExtUidDictionary.GetUid(strHandle);
            }
            return uidUnique;
        }
        public System.Guid GetExtUniqueId(Autodesk.Revit.DB.ElementId rvtId)
        {
            return Autodesk.Revit.DB.Steel.SteelElementProperties.GetExternalId(RvtDoc, rvtId);
        }
        public IEnumerable<System.Guid> GetAllExternalIds()
        {
            return Autodesk.Revit.DB.Steel.SteelElementProperties.GetAllExternalIds(RvtDoc);
        }
    }

    /// <summary>
    /// Link over a fixed Guid-to-ElementId map given at construction: element ids come from that
    /// map and its inverse, handles still come from the live steel dictionary, and link removal is
    /// refused.
    /// </summary>
    internal class RvtExtLink_Frozen : RvtExtLink
    {
        AdvanceSteel.ExternalDb.UidDictionary _asUidDict = null;

        internal Autodesk.Revit.DB.Document RvtDoc { get; set; }
        /// <summary>
        /// Forward side of the map: steel Guid to element id.
        /// </summary>
        Dictionary<System.Guid, Autodesk.Revit.DB.ElementId> _assoc = new Dictionary<System.Guid, Autodesk.Revit.DB.ElementId>();
        /// <summary>
        /// Inverse of _assoc, built once in the constructor.
        /// </summary>
        Dictionary<Autodesk.Revit.DB.ElementId, System.Guid> _assocInv = new Dictionary<Autodesk.Revit.DB.ElementId, System.Guid>();
        public RvtExtLink_Frozen(Autodesk.Revit.DB.Document doc, Dictionary<System.Guid, Autodesk.Revit.DB.ElementId> assoc)
        {
            RvtDoc = doc;
            // With a null map both dictionaries stay empty, so every element-id lookup misses.
            if (assoc != null)
            {
                // The caller's dictionary itself is kept, not a copy, so later changes to it show
                // in _assoc but not in _assocInv.
                _assoc = assoc;
                // If two Guids map to the same ElementId, the one enumerated later wins in the
                // inverse, and GetExtUniqueId returns only that Guid.
                foreach (KeyValuePair<System.Guid, Autodesk.Revit.DB.ElementId> keyVal in assoc)
                {
                    _assocInv[keyVal.Value] = keyVal.Key;
                }
            }
        }

        public AdvanceSteel.ExternalDb.UidDictionary ExtUidDictionary
        {
            get
            {
                // Same lazy fetch as the standard link: cached once found, retried while the
                // document has no attachment.
                if (_asUidDict == null)
                {
                    SteelAttDocument att = SteelModelManager.Instance.GetAttachments(RvtDoc);
                    if (att != null)
                    {
                        _asUidDict = att.Db.getUidDictionary();
                    }
                    else
                        SCAssert.Assert(false, "AS dictionary does not work without a valid database");
                }

                return _asUidDict;
            }
        }
        /// <summary>
        /// Removing a link would change the fixed map, so every removal overload only raises an
        /// assert.
        /// </summary>
        public void RemoveLink(Autodesk.Revit.DB.ElementId rvtId)
        {
            SCAssert.Assert(false, "Revit Steel Worker: illegal call");
        }
        public void RemoveLink(System.Guid uid)
        {
            SCAssert.Assert(false, "Revit Steel Worker: illegal call");
        }
        public void RemoveLinks(IEnumerable<Autodesk.Revit.DB.ElementId> ids)
        {
            SCAssert.Assert(false, "Revit Steel Worker: illegal call");
        }
        public void RemoveLinks(IEnumerable<System.Guid> uids)
        {
            SCAssert.Assert(false, "Revit Steel Worker: illegal call");
        }
        /// <summary>
        /// The Guid comes from the inverse map instead of the element's properties; an element
        /// missing from the map gives an empty handle.
        /// </summary>
        public string GetExtHandle(Autodesk.Revit.DB.ElementId rvtId)
        {
            string extHandle = "";
            System.Guid extUid;
            if (_assocInv.TryGetValue(rvtId, out extUid) && ExtUidDictionary != null)
            {
                // Like the other lookups this checks for a null dictionary, so a missing
                // attachment yields an empty handle.
                extHandle = ExtUidDictionary.GetHandle(extUid);
            }
            return extHandle;
        }
        public string GetExtHandle(System.Guid extUid)
        {
            string extHandle = "";
            if (ExtUidDictionary != null)
            {
                extHandle = ExtUidDictionary.GetHandle(extUid);
            }
            return extHandle;
        }
        /// <summary>
        /// Handle to Guid through the live dictionary, then Guid to element id through the map; a
        /// handle whose Guid is not a key of _assoc ends as InvalidElementId.
        /// </summary>
        public Autodesk.Revit.DB.ElementId GetRevitId(string strHandle)
        {
            Autodesk.Revit.DB.ElementId revitId = Autodesk.Revit.DB.ElementId.InvalidElementId;
            if (ExtUidDictionary != null)
            {
                System.Guid uid = ExtUidDictionary.GetUid(strHandle);
                if (uid != System.Guid.Empty)
                {
                    // On a miss TryGetValue sets revitId to null, so it is reset to
                    // InvalidElementId.
                    if (!_assoc.TryGetValue(uid, out revitId))
                        revitId = Autodesk.Revit.DB.ElementId.InvalidElementId;
                }
            }
            return revitId;
        }
        public Autodesk.Revit.DB.ElementId GetRevitId(System.Guid uid)
        {
            Autodesk.Revit.DB.ElementId revitId = null;
            if (!_assoc.TryGetValue(uid, out revitId))
            {
                revitId = Autodesk.Revit.DB.ElementId.InvalidElementId;
            }
            return revitId;
        }
        public System.Guid GetExtUniqueId(string strHandle)
        {
            System.Guid uidUnique = System.Guid.Empty;
            if (ExtUidDictionary != null)
            {
                uidUnique = ExtUidDictionary.GetUid(strHandle);
            }
            return uidUnique;
        }
        /// <summary>
        /// On a miss TryGetValue leaves uidUnique at its default, Guid.Empty, and that is returned.
        /// </summary>
        public System.Guid GetExtUniqueId(Autodesk.Revit.DB.ElementId rvtId)
        {
            System.Guid uidUnique;
            _assocInv.TryGetValue(rvtId, out uidUnique);
            return uidUnique;
        }
        public IEnumerable<System.Guid> GetAllExternalIds()
        {
            // This is the live key collection of _assoc, so it reflects later changes made through
            // the caller's dictionary.
            return _assoc.Keys;
        }
    }

}
