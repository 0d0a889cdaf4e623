/*
 * Keeps per-document caches of cloud coordination models for change review, keyed by Revit
 * Document. The manager finds or builds a ChangesReviewDataCache for each document and passes it
 * full loads, add/update/delete batches and version-change results. Each cache maps element ids to
 * data source strings, and data sources to models, so several elements can share one model; it
 * also keeps, per data source, the changes between pairs of version indices. Add, update and
 * delete passes queue the data sources they touch, then drop models that no element references any
 * more or whose type is not loaded, and report whether the model map changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;


namespace Autodesk.LightboxUI.ChangesReview
{
    public class ChangesReviewCacheDataManager
    {
        /// <summary>
        /// One cache per Document; entries are added by SetDocData or UpdateDocData and dropped by
        /// RemoveDoc.
        /// </summary>
        Dictionary<Document, ChangesReviewDataCache> _doc2DataCache = new Dictionary<Document, ChangesReviewDataCache>();

        private Document _currentDoc = null;
        object lockCurrentDocData = new object();
        /// <summary>
        /// Reads and writes of CurrentDoc are serialized on lockCurrentDocData.
        /// </summary>
        public Document CurrentDoc
        {
            get
            {
                lock (lockCurrentDocData)
                { return _currentDoc; }
            }
            set
            {
                lock (lockCurrentDocData)
                { _currentDoc = value; }
            }
        }

        /// <summary>
        /// Returns null when no current document is set or no cache was stored for it.
        /// </summary>
        public ChangesReviewDataCache GetCurrentDocData()
        {
            ChangesReviewDataCache dataCache = null;
            if (_currentDoc is not null)
                _doc2DataCache?.TryGetValue(_currentDoc, out dataCache);
            return dataCache;
        }

        public ChangesReviewDataCache GetDocData(Document doc)
        {
            ChangesReviewDataCache dataCache = null;
            if (doc is not null)
                _doc2DataCache?.TryGetValue(doc, out dataCache);
            return dataCache;
        }
        /// <summary>
        /// Replaces any existing cache for doc with a fresh one built from data, so version-change
        /// entries already recorded for that document are discarded with the old instance.
        /// </summary>
        public void SetDocData(Document doc, Dictionary<ElementId, JSCoordinationModel> data)
        {
            ChangesReviewDataCache dataCache = new ChangesReviewDataCache(doc);
            dataCache.SetCoordinationaModelsData(data);
            _doc2DataCache[doc] = dataCache;
        }

        /// <summary>
        /// A null doc returns false untouched. Otherwise the cache is created on first use,
        /// additions are applied before deletions, and true means a coordination model was stored
        /// or removed; remapping element ids alone does not count.
        /// </summary>
        public bool UpdateDocData(Document doc, Dictionary<ElementId, JSCoordinationModel> addedOrUpdated, HashSet<ElementId> deletedIds)
        {
            bool changed = false;
            if (doc is not null)
            {
                ChangesReviewDataCache dataCache = null;
                if (!_doc2DataCache.TryGetValue(doc, out dataCache))
                    dataCache = new ChangesReviewDataCache(doc);
                changed |= dataCache.AddOrUpdateData(addedOrUpdated);
                changed |= dataCache.DeleteData(deletedIds);

                // Registers a newly created cache; for an existing one this stores the same
                // instance again.
                _doc2DataCache[doc] = dataCache;
            }
            return changed;
        }

        /// <summary>
        /// Version changes are recorded only for documents that already have a cache; otherwise
        /// they are ignored.
        /// </summary>
        public void UpdateDocChangesData(Document doc, JSModelChangesBetweenVersions changes)
        {
            if (doc is not null && _doc2DataCache.TryGetValue(doc, out ChangesReviewDataCache dataCache))
            {
                dataCache.UpdateChangesBetweenVersionsData(changes);
            }
        }

        /// <summary>
        /// Also clears CurrentDoc when it is this document, so GetCurrentDocData then returns null
        /// for it.
        /// </summary>
        public void RemoveDoc(Document document)
        {
            if (document is not null)
            {
                _doc2DataCache.Remove(document);
                if (CurrentDoc is not null && CurrentDoc.Equals(document))
                {
                    CurrentDoc = null;
                }
            }
        }
    }


    public class ChangesReviewDataCache
    {
        private Document _doc;

        /// <summary>
        /// Many element ids can point to the same data source string.
        /// </summary>
        private Dictionary<ElementId, string> _mapElemId2DataSource = new Dictionary<ElementId, string>();
        /// <summary>
        /// One model per data source, shared by every element id mapped to that source.
        /// </summary>
        private Dictionary<string, JSCoordinationModel> _mapDataSource2CM = new Dictionary<string, JSCoordinationModel>();

        /// <summary>
        /// Keyed by data source, then by the pair (reference version index, previous version
        /// index).
        /// </summary>
        private Dictionary<string, Dictionary<KeyValuePair<int, int>, JSModelChangesBetweenVersions>> _mapDataSource2ChangesBetweenVersions = new Dictionary<string, Dictionary<KeyValuePair<int, int>, JSModelChangesBetweenVersions>>();

        /// <summary>
        /// Static, so every cache instance in the process shares this one lock for reads and writes
        /// of version changes.
        /// </summary>
        static readonly object _versionsDataLock = new();

        public ChangesReviewDataCache(Document doc)
        {
            _doc = doc;
        }

        /// <summary>
        /// Rebuilds both maps from data, keeping only non-null cloud models; unlike AddOrUpdateData
        /// it does not check TypeLoaded, and the version-change map is left as it is.
        /// </summary>
        internal void SetCoordinationaModelsData(Dictionary<ElementId, JSCoordinationModel> data)
        {
            _mapDataSource2CM?.Clear();
            _mapElemId2DataSource?.Clear();
            if (data is not null)
            {
                // The maps are recreated only if null, since the Clear calls above skip null maps.
                if (_mapDataSource2CM is null || _mapElemId2DataSource is null)
                {
                    _mapElemId2DataSource = new Dictionary<ElementId, string>();
                    _mapDataSource2CM = new Dictionary<string, JSCoordinationModel>();
                }

                foreach (KeyValuePair<ElementId, JSCoordinationModel> kv in data)
                {
                    JSCoordinationModel cm = kv.Value;
                    if (cm is not null && cm.IsCloudModel)
                    {
                        string ds = cm.DataSource;
                        _mapElemId2DataSource[kv.Key] = ds;
                        _mapDataSource2CM[ds] = cm;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a copy of the stored models, or null rather than an empty list when there are
        /// none.
        /// </summary>
        public List<JSCoordinationModel> GetJSCoordinationModelsList()
        {
            List<JSCoordinationModel> list = null;
            if (_mapDataSource2CM is not null && _mapDataSource2CM.Count > 0)
                list = new List<JSCoordinationModel>(_mapDataSource2CM.Values);
            return list;
        }

        /// <summary>
        /// TryGetValue sets cm to null on a miss, so the new instance is returned only when the
        /// model map itself is null.
        /// </summary>
        internal JSCoordinationModel GetJSCoordinationModel(string dataSource)
        {
            JSCoordinationModel cm = new JSCoordinationModel();
            _mapDataSource2CM?.TryGetValue(dataSource, out cm);
            return cm;
        }

        /// <summary>
        /// Returns the live internal map, not a copy, so changes made by the caller alter the
        /// cache.
        /// </summary>
        public Dictionary<ElementId, string> GetRvtCoordinationModels()
        {
            return _mapElemId2DataSource;
        }
        /// <summary>
        /// Succeeds only if the data source has a stored model, both versions are given, the
        /// reference index is above 1 and the previous index is below it; e.g. previous 3 and
        /// reference 5 look up key (5, 3), while reference 1 always yields null.
        /// </summary>
        public JSModelChangesBetweenVersions GetModelChangesBetweenVersions(string dataSource, JSVersion versionPrev, JSVersion versionRef)
        {
            JSModelChangesBetweenVersions changes = null;
            if (_mapDataSource2CM is not null && _mapDataSource2CM.TryGetValue(dataSource, out JSCoordinationModel cm))
            {
                if (versionRef is not null && versionPrev is not null && versionRef.VersionIndex > 1 && versionPrev.VersionIndex < versionRef.VersionIndex)
                {
                    Dictionary<KeyValuePair<int, int>, JSModelChangesBetweenVersions> vals = null;
                    // The lock covers only the following if statement, which is the whole read of
                    // the shared version map.
                    lock (_versionsDataLock)
                    if (_mapDataSource2ChangesBetweenVersions is not null &&
                        _mapDataSource2ChangesBetweenVersions.TryGetValue(dataSource, out vals) &&
                        vals is not null)
                    {
                        KeyValuePair<int, int> key = new(versionRef.VersionIndex, versionPrev.VersionIndex);
                        vals.TryGetValue(key, out changes);
                    }
                }
            }
            return changes;
        }
        /// <summary>
        /// Returns true only when a model was stored in or removed from _mapDataSource2CM.
        /// </summary>
        internal bool AddOrUpdateData(Dictionary<ElementId, JSCoordinationModel> dataAddedOrUpdated)
        {
            bool changed = false;
            if (dataAddedOrUpdated is not null && dataAddedOrUpdated.Count > 0)
            {
                if (_mapDataSource2CM is null || _mapElemId2DataSource is null)
                {
                    _mapElemId2DataSource = new Dictionary<ElementId, string>();
                    _mapDataSource2CM = new Dictionary<string, JSCoordinationModel>();
                }

                HashSet<string> checkUsageOfDataSources = new HashSet<string>();
                HashSet<string> acadDataSources = new HashSet<string>();
                foreach (KeyValuePair<ElementId, JSCoordinationModel> addedOrUpdated in dataAddedOrUpdated)
                {
                    ElementId id = addedOrUpdated.Key;
                    JSCoordinationModel cm = addedOrUpdated.Value;

                    // Entries with InvalidElementId or a null model are skipped.
                    if (id != ElementId.InvalidElementId && cm is not null)
                    {
                        // A non-cloud model unmaps the element if its old source still has a
                        // model, and queues that source because this element may have been its
                        // last user.
                        if (!cm.IsCloudModel)
                        {
                            if (_mapElemId2DataSource.TryGetValue(id, out string dataSource) && _mapDataSource2CM.TryGetValue(dataSource, out JSCoordinationModel cmOld))
                            {
                                _mapElemId2DataSource.Remove(id);
                                checkUsageOfDataSources.Add(dataSource);
                            }
                        }
                        else if (!string.IsNullOrEmpty(cm.DataSource))
                        {
                            // cmChanged decides whether cm replaces the stored model for its data
                            // source.
                            bool cmChanged = true;
                            if (_mapElemId2DataSource.TryGetValue(id, out string dataSource))
                            {
                                // Element moved to another source: if both sources already have
                                // models the stored one for the new source is kept, and the old
                                // source is queued for the unused check.
                                if (dataSource != cm.DataSource)
                                {
                                    if (_mapDataSource2CM.ContainsKey(dataSource) && _mapDataSource2CM.ContainsKey(cm.DataSource))
                                        cmChanged = false;
                                    checkUsageOfDataSources.Add(dataSource);
                                }
                                else
                                {
                                    // Same source: the write is skipped when the stored model
                                    // equals the new one.
                                    if (_mapDataSource2CM.TryGetValue(dataSource, out JSCoordinationModel cmOld) && cmOld.Equals(cm))
                                        cmChanged = false;
                                }
                            }
                            else
                            {
                                // Unmapped element: an equal model may already be stored for this
                                // source by another element.
                                if (_mapDataSource2CM.TryGetValue(cm.DataSource, out JSCoordinationModel cmOld) && cmOld.Equals(cm))
                                    cmChanged = false;
                            }

                            // Only elements whose type is loaded are mapped; otherwise the source
                            // is marked as unloaded.
                            if (cm.TypeLoaded)
                            {
                                _mapElemId2DataSource[id] = cm.DataSource;
                                if (cmChanged)
                                {
                                    _mapDataSource2CM[cm.DataSource] = cm;
                                    changed = true;
                                }
                            }
                            else
                            {
                                // The whole source is purged below by RemoveUnloadedDataSources,
                                // including other elements mapped to it.
                                acadDataSources.Add(cm.DataSource);
                                if (_mapElemId2DataSource.TryGetValue(id, out string dataSourceOld))
                                {
                                    _mapElemId2DataSource.Remove(id);
                                    checkUsageOfDataSources.Add(dataSourceOld);
                                }
                            }
                        }
                    }
                }

                // Unloaded sources are purged first, so the unused check sees the id map without
                // their elements. Example: ids 10 and 11 map to A; if 10 arrives as non-cloud, A
                // is queued but kept because 11 still uses it.
                changed |= RemoveUnloadedDataSources(acadDataSources);
                changed |= RemoveUnusedDataSources(checkUsageOfDataSources);
            }
            return changed;
        }

        /// <summary>
        /// Unknown ids are ignored; a removed id's source loses its model only if no remaining id
        /// maps to it, and the result says whether any model was removed.
        /// </summary>
        internal bool DeleteData(HashSet<ElementId> data)
        {
            bool changed = false;
            if (data is not null && data.Count > 0 && _mapElemId2DataSource is not null)
            {
                HashSet<string> checkUsageOfDataSources = new HashSet<string>();
                foreach (ElementId id in data)
                {
                    if (_mapElemId2DataSource.TryGetValue(id, out string dataSource))
                    {
                        _mapElemId2DataSource.Remove(id);
                        checkUsageOfDataSources.Add(dataSource);
                    }
                }

                changed |= RemoveUnusedDataSources(checkUsageOfDataSources);
            }
            return changed;
        }

        /// <summary>
        /// Stores changes under (reference index, previous index), replacing an earlier entry for
        /// the same pair; e.g. reference 5 and previous 3 go to key (5, 3), which
        /// GetModelChangesBetweenVersions reads back.
        /// </summary>
        internal void UpdateChangesBetweenVersionsData(JSModelChangesBetweenVersions changes)
        {
            if (changes is not null)
            {
                lock (_versionsDataLock)
                {
                    if (_mapDataSource2ChangesBetweenVersions is null)
                    {
                        _mapDataSource2ChangesBetweenVersions = new();
                    }

                    // The inner map for the data source is created even when a version is missing
                    // and nothing is stored in it.
                    if (!_mapDataSource2ChangesBetweenVersions.TryGetValue(changes.DataSource, out var vals))
                    {
                        vals = new Dictionary<KeyValuePair<int, int>, JSModelChangesBetweenVersions>();
                        _mapDataSource2ChangesBetweenVersions[changes.DataSource] = vals;
                    }
                    if (changes.ReferenceVersion is not null && changes.PreviousVersion is not null)
                    {
                        KeyValuePair<int, int> key = new(changes.ReferenceVersion.VersionIndex, changes.PreviousVersion.VersionIndex);
                        _mapDataSource2ChangesBetweenVersions[changes.DataSource][key] = changes;
                    }
                }
            }
        }
        /// <summary>
        /// Removes the model of each queued source that no element id maps to any more; cached
        /// version changes for that source stay.
        /// </summary>
        internal bool RemoveUnusedDataSources(HashSet<string> checkUsageOfDataSources)
        {
            bool changed = false;
            if (checkUsageOfDataSources is not null && checkUsageOfDataSources.Count > 0)
            {
                // Snapshot of the sources still in use, taken once for the whole batch.
                HashSet<string> leftDataSources = _mapElemId2DataSource.Values.ToHashSet();
                foreach (string ds in checkUsageOfDataSources)
                {
                    if (!leftDataSources.Contains(ds))
                    {
                        changed |= _mapDataSource2CM.Remove(ds);
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// Removes every element mapped to each unloaded source and then its model; returns true if
        /// any model was removed.
        /// </summary>
        internal bool RemoveUnloadedDataSources(HashSet<string> unloadedDataSources)
        {
            bool changed = false;
            if (unloadedDataSources is not null && unloadedDataSources.Count > 0)
            {
                foreach (string dataSource in unloadedDataSources)
                {
                    if (_mapElemId2DataSource.Count > 0)
                    {
                        // Iterating a ToList snapshot lets entries be removed from the dictionary
                        // inside the loop; enumerating the dictionary directly while removing
                        // would throw.
                        _mapElemId2DataSource.ToList()?.ForEach(kv =>
                        {
                            if (kv.Value == dataSource)
                            {
                                _mapElemId2DataSource.Remove(kv.Key);
                            }
                        });
                    }
                    changed |= _mapDataSource2CM.Remove(dataSource);
                }
            }
            return changed;
        }
    }
}
