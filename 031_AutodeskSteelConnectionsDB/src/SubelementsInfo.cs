/*
 * Keeps track, for Advance Steel objects held in a Revit document, of which main element each
 * subelement belongs to and which integer Revit sub-id each subelement carries. Two dictionaries
 * are kept in step: one maps a main element to its subelement map, the other maps each subelement
 * back to its main. IntegrateElement climbs from any element to its main, drops that main's old
 * record and collects its driven objects through BuildSubelementsIds and GetDrivens;
 * GetSubelementsIds instead loads stored subelement data from the object. Rebuild resets the given
 * ids, integrates them again, then numbers the subelements by merging with the serialized data,
 * reusing old sub-ids and giving new ones after the largest. Steel model reads run inside a
 * FabricationReadOnlyTransaction, and exceptions there are reported through SCAssert rather than
 * passed on to the caller.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Revit.Fabrication;
using Autodesk.SteelConnectionsDB.Utils;
using FabricationReadOnlyTransaction = Autodesk.SteelConnectionsDB.FabricationReadOnlyTransaction;

using DatabaseManager = Autodesk.AdvanceSteel.CADAccess.DatabaseManager;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// Instance state is only the two lookup dictionaries, so results depend on which elements have
    /// already been integrated or loaded since the last reset.
    /// </summary>
    internal class SubelementsInfo
    {
        #region Helper classes

        //
        // This class is a hack. We compute all the subelement ids for the main element here. Main and subelements can share the same external elements and
        // this information is provided by this class instance (donated by the main element)
        // So I would have to change the class SubelementId too, but this class is the main persistence class, sent to the
        // host plugin and I do not want to risk to inkjure sync with the host.
        // So, this hack is that the subelement ids are hold here, relating them with the main element.In a future version all this should be refactored.
        //
        internal class SubelementInfo
        {
			/// <summary>
			/// Unique id of the subelement; it matches the key it is stored under in its main's
			/// map.
			/// </summary>
			public Guid subId;
			/// <summary>
			/// Id of the object that directly produced this subelement, either the passive object
			/// that drives it or the atomic element that owns the feature, not necessarily the main
			/// element.
			/// </summary>
			public Guid directParentId;
			/// <summary>
			/// Stays -1 until the public BuildSubelementsIds overload numbers it;
			/// GetRvtSubelementId also returns -1 when nothing is found.
			/// </summary>
			public int rvtSubId = -1;
		}

        #endregion

        #region Data members

        /// <summary>
        /// Main element id to its subelements keyed by subelement id; the maps stored here are
        /// handed out by reference from GetSubelementsIds and changed in place during numbering.
        /// </summary>
        private Dictionary<Guid, IDictionary<Guid, SubelementInfo>>     _main2Subelements = new Dictionary<Guid, IDictionary<Guid, SubelementInfo>>();
        /// <summary>
        /// Reverse index; every key of a map in _main2Subelements should appear here pointing back
        /// at that main, and Reset removes both sides together.
        /// </summary>
        private Dictionary<Guid, Guid>                                  _subelement2Main = new Dictionary<Guid, Guid>();

        #endregion

        #region Public functions

        /// <summary>
        /// Each input id lands in exactly one output set; since the outputs are sets, a main
        /// reached from several of its subelements appears once.
        /// </summary>
        internal void GetMainElements(ISet<Guid> elements, out ISet<Guid> mainElements, out ISet<Guid> missingElements)
        {
            mainElements = new HashSet<Guid>();
            missingElements = new HashSet<Guid>();

            foreach (var i in elements)
            {
                Guid main = GetMainElement( i );

                if ( Guid.Empty != main )
                    mainElements.Add(main);
                else
                    missingElements.Add(i);

            }
        }

        /// <summary>
        /// Returns the element itself when it is a known main, its recorded main when it is a known
        /// subelement, and Guid.Empty for Guid.Empty or any id not recorded yet.
        /// </summary>
        internal Guid GetMainElement(Guid element)
        {
            Guid mainElement = Guid.Empty;

            if (Guid.Empty != element)
            {
                if (_main2Subelements.ContainsKey(element))
                {
                    mainElement = element;
                }
                else
                {
                    Guid main;
                    if (_subelement2Main.TryGetValue(element, out main) == true)
                        mainElement = main;
                }
            }

            return mainElement;
        }

        /// <summary>
        /// Scans the subelements of the element's main for a matching subId; a main element is not
        /// in its own map, so asking for a main, or for an unknown id, gives -1.
        /// </summary>
        internal int GetRvtSubelementId( Guid element )
        {
            int rvtId = -1;

            Guid main = GetMainElement(element);

            IDictionary<Guid, SubelementInfo> subelements = null;

            if ( _main2Subelements.TryGetValue( main, out subelements) )
            {
                foreach (var sub in subelements.Values)
                {
                    if ( sub.subId == element )
                    {
                        rvtId = sub.rvtSubId;
                    }
                }
            }

            return rvtId;
        }

        /// <summary>
        /// Returns the main element id of the given element after recording that main's
        /// subelements, or Guid.Empty when the object is missing, not user relevant, ends at a
        /// connection, or its subelements could not be built.
        /// </summary>
        internal Guid IntegrateElement(Autodesk.Revit.DB.Document doc, Guid element)
        {
            Guid result = Guid.Empty;

            SteelAttDocument steelAtts = SteelModelManager.Instance.GetAttachments(doc);
            if (steelAtts == null)  return result;

            using (var transUnmod = new FabricationReadOnlyTransaction(doc))
            {
                try
                {
                    FilerObject fo   = SteelModelManager.Instance.GetASObject(doc, element);
                    if ( null != fo )
                    {
                        if ( SteelDwgServices.IsUserRelevantObject(fo) )
                        {
                            ConstructionElement elt = fo as ConstructionElement;

                            bool findCandidate = true;
                            bool restarted = false;

                            // The inner loop climbs from the element through driving passive
                            // objects and feature owners until it reaches an object that is
                            // neither, which becomes the candidate main.
                            while (findCandidate)
                            {
                                while (elt != null)
                                {
                                    if (elt.HasDrivingPassiveConstructionObject)
                                    {
                                        elt = elt.DrivingPassiveConstructionObject;
                                    }
                                    else
                                    {
                                        FeatureObject feature = elt as FeatureObject;
                                        // A non-feature without a driving object is the top of the
                                        // chain, so elt keeps it as the candidate.
                                        if (null == feature) break;     //elt is not a passive and not a feature

                                        // If the owner is not a ConstructionElement, elt becomes
                                        // null and the result stays Guid.Empty.
                                        elt = feature.GetOwner() as ConstructionElement;                            
                                    }
                                }

                                findCandidate = false;  //false a priori

                                // When the climb ends at a connection and the starting object is a
                                // feature, the search restarts once from that feature's owner, so
                                // the feature is attached to the element it sits on; reaching a
                                // connection again on the restart gives no main.
                                if (elt is ConnectionConstructionObject)
                                {
                                    FeatureObject feature = fo as FeatureObject;
                                    if (restarted)
                                    {
                                        elt = null;
                                    }
                                    else if (null != feature)
                                    {
                                        elt = feature.GetOwner() as ConstructionElement;
                                        findCandidate = true;
                                        restarted = true;
                                    }
                                    else
                                    {
                                        SCAssert.Assert(false, "What other that a feat can a concon drive?");
                                    }
                                }
                            }

                            if (null != elt)
                            {
                                result = elt.GetUniqueId();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    SCAssert.Assert(false, e);
                }
            }

            // Reset is needed first: BuildSubelementsIds skips any main already in
            // _main2Subelements and returns false, which would turn the result into Guid.Empty.
            if (Guid.Empty != result)
            {
                Reset(result);

                if (BuildSubelementsIds(doc, result) == false)
                    result = Guid.Empty;
            }


            return result;
        }

        #endregion

        #region Private functions
        //
        // Adds the element and its subelemets to the information asigning Revit id
        //
        // First ask for the main element, and compute all its subelements ids (store the info in a temporary dictionary)
        // Next, take each subelement, which is needed as main element of a subsubelbuild, then we use the computed dictionary
        // to update the _main2Subelements dictionary
        private bool BuildSubelementsIds(Autodesk.Revit.DB.Document doc, Guid mainElement)
        {
            IDictionary<Guid, SubelementInfo> subelements = new Dictionary<Guid, SubelementInfo>();
            bool relevantObject    = false;

            // TryGetValue sets subelements to null when the main is absent, hence the new
            // dictionary below; when the main is already recorded nothing is built and false is
            // returned.
            if (Guid.Empty != mainElement  &&  !_main2Subelements.TryGetValue(mainElement, out subelements))
            {
                subelements = new Dictionary<Guid, SubelementInfo>();

                SteelAttDocument steelAtts = SteelModelManager.Instance.GetAttachments(doc);
                if (steelAtts == null) return false;

                using (var transUnmod = new FabricationReadOnlyTransaction(doc))
                {
                    try
                    {
                        FilerObject fo   = SteelModelManager.Instance.GetASObject(doc, mainElement);

                        if (SteelDwgServices.IsUserRelevantObject(fo))
                        {
                            relevantObject = true;

                            ConstructionElement ce = fo as ConstructionElement;
                            // This exception, like the one below, is caught by the handler further
                            // down and reported through SCAssert; relevantObject is already true,
                            // so the main is still recorded, with an empty map.
                            if (null != ce    &&    ce.HasDrivingPassiveConstructionObject)
                            {
                                throw new ArgumentException("You should not ask for the subelements of a subelement");
                            }

                            Guid main;
                            // The element was recorded as a subelement of another main. If that
                            // main still opens in the model this is a real subelement; otherwise
                            // the old main is gone, so its whole record is dropped to let this
                            // element become a main.
                            if ( _subelement2Main.TryGetValue(mainElement, out main))
                            {
                                FilerObject m = SteelModelManager.Instance.GetASObject(doc, main);
                                if (null != m)
                                {
                                    throw new ArgumentException("You should not ask for the subelements of a subelement");
                                }

                                IDictionary<Guid, SubelementInfo> old_subInfo;
                                if (_main2Subelements.TryGetValue(main, out old_subInfo))
                                {
                                    foreach (var sub in old_subInfo)
                                    {
                                        _subelement2Main.Remove(sub.Key);
                                    }

                                    _main2Subelements.Remove(main);
                                }
                                else
                                {
                                    SCAssert.Assert(false, "Inconsistent subelements info");
                                }
                            }

                            // Fills subelements recursively with rvtSubId left at -1; numbering
                            // happens later in the public BuildSubelementsIds overload.
                            GetDrivens(fo, ref subelements);
                        }
                    }
                    catch (Exception e)
                    {
                        SCAssert.Assert(false, e);
                    }

                }

                // Only a user relevant object is stored, which also makes the method return true.
                if (relevantObject) Update(mainElement, subelements);
            }

            return relevantObject;
        }

        #endregion

        #region Internal interface
        // Not const because we own the dictionary
        internal IDictionary<Guid, SubelementInfo> GetSubelementsIds(Autodesk.Revit.DB.Document doc, Guid mainElement)
        {
            // Returns the cached map when present; otherwise, unless the id is a known subelement,
            // it loads the stored subelement data from the steel object and caches it through
            // Update.
            IDictionary<Guid, SubelementInfo> result = null;

            if (Guid.Empty != mainElement)
            {
                _main2Subelements.TryGetValue(mainElement, out result);
            }

            if (null == result)
            {
                if (_subelement2Main.ContainsKey(mainElement))
                {
                    SCAssert.Assert(false, "Should not ask for a subelement of a subelement");
                }
                else
                {
                    SteelAttDocument steelAtts = SteelModelManager.Instance.GetAttachments(doc);
                    // Without steel attachments an empty map is returned and nothing is cached.
                    if (steelAtts == null) return result = new Dictionary<Guid, SubelementInfo>();

                    using (var transUnmod = new FabricationReadOnlyTransaction(doc))
                    {
                        try
                        {
                            FilerObject fo = SteelModelManager.Instance.GetASObject(doc, mainElement);

                            if (null != fo)
                            {
                                // The loaded entries are copied into new SubelementInfo objects,
                                // so the cache does not share instances with the serializer's
                                // dictionary.
                                var dicSubInfo = AsyncRvtDataSerializer.LoadSubelementsData(fo);

                                result = new Dictionary<Guid, SubelementInfo>();

                                foreach (var sub in dicSubInfo)
                                {
                                    SubelementInfo info = new SubelementInfo
                                    {
                                        subId = sub.Key
                                    ,
                                        rvtSubId = sub.Value.rvtSubId
                                    ,
                                        directParentId = sub.Value.directParentId
                                    };

                                    result.Add( sub.Key, info );
                                }

                                Update(mainElement, result);
                            }
                        }
                        catch (Exception x)
                        {
                            SCAssert.Assert(false, x);
                        }
                    }
                } 
            }

            // Callers always get a non-null map; in these fallback cases it is a new empty one
            // that is not cached.
            if (null == result)
                result = new Dictionary<Guid, SubelementInfo>();
            
            return result;
        }


        /// <summary>
        /// Collects, recursively, everything fo produces: a passive object contributes its drivens
        /// that pass the Revit relevance filter, and an atomic element contributes its features not
        /// driven by an AutoConstructionObject. Each entry's directParentId is the immediate
        /// producer, so a nested driven records its own passive parent rather than the main.
        /// </summary>
        private void GetDrivens(FilerObject fo, ref IDictionary<Guid, SubelementInfo> drivens)
        {
            if (fo == null)   return;

            Guid parentUniqueId = fo.GetUniqueId();


            if (fo is PassiveConstructionObject)
            {
                PassiveConstructionObject dr = fo as PassiveConstructionObject;

                if (null != dr)
                {
                    foreach (var driven in dr.Drivens)
                    {
                        FilerObject od = DatabaseManager.Open( driven );

                        if ( null == od )   continue;

                        // A filter result of 0 means this object type is not tracked as a Revit
                        // subelement, and its own drivens are not visited either.
                        if (SteelDwgServices.GetFilterForRvtUserRelevantObjects().Filter(od.Type()) == 0)
                            continue;

                        Guid guid = od.GetUniqueId();

                        if (Guid.Empty != guid)
                        {
                            SubelementInfo subInfo;
                            if (drivens.TryGetValue(guid, out subInfo))
                            {
                                SCAssert.Assert(subInfo.directParentId == parentUniqueId, "Inconsistent duplicated subelement");
                            }

                            // A duplicate overwrites the earlier entry; if the two parents differ,
                            // the assertion above reports it and the last parent wins.
                            drivens[guid] = new SubelementInfo {subId=guid, directParentId=parentUniqueId};
                        }
                        else
                        {
                            SCAssert.Assert(false, "Unexpected element returned in driven");
                        }

                        // When a UserAutoConstructionObject drives another one, the inner one is
                        // recorded but its drivens are not followed.
                        if ((od is UserAutoConstructionObject) && (dr is UserAutoConstructionObject))
                            continue; //Ignore mesh engines.Ignore two mesh engine consecutives.Eventually we will not get int this condition
                        GetDrivens(od, ref drivens);

                    }
                }
            }
            else if (fo is AtomicElement)
            {
                AtomicElement dr = fo as AtomicElement;

                if (null != dr)
                {
                    // Features are recorded but never recursed into, so they are leaves of the
                    // collected tree.
                    var feats = dr.GetFeatures(false);
                    foreach (var f in feats)
                    {
                        FeatureObject feature = DatabaseManager.Open(f) as FeatureObject;
                        if (feature != null)
                        {
                            AutoConstructionObject aco = feature.DrivingPassiveConstructionObject as AutoConstructionObject;
                            if (aco == null)
                            {
                                Guid guid = feature.GetUniqueId();
                                if (Guid.Empty != guid)
                                {
                                    SubelementInfo subInfo;
                                    if (drivens.TryGetValue(guid, out subInfo))
                                    {
                                        SCAssert.Assert(subInfo.directParentId == parentUniqueId, "Inconsistent duplicated subelement");
                                    }

                                    drivens[guid] = new SubelementInfo { subId = guid, directParentId = parentUniqueId };
                                }
                                else
                                {
                                    SCAssert.Assert(false, "Unexpected element returned in driven");
                                }
                            }

                        }
                    }
                }
            }

        }

        /// <summary>
        /// Stores the map by reference and points every subelement back at the main; reverse
        /// entries left from an earlier map are not removed here, which is why IntegrateElement
        /// resets the main first.
        /// </summary>
        private void Update(Guid mainElement, IDictionary<Guid, SubelementInfo> subelements)
        {

            if (Guid.Empty != mainElement)
            {
                _main2Subelements[mainElement] = subelements;

                foreach (var entry in subelements)
                {
                    if (_main2Subelements.ContainsKey(entry.Key))
                    {
                        SCAssert.Assert(false, "Subelements of current element are recorded as main elements as well");
                    }

                    _subelement2Main[entry.Key] = mainElement;
                }
            }
        }

        /// <summary>
        /// Accepts either a main or one of its subelements and drops the whole group. For example,
        /// with main M holding A and B, Reset(A) removes M's map and the reverse entries for A and
        /// B; an unknown id changes nothing.
        /// </summary>
        internal void Reset(Guid element)
        {
            IDictionary<Guid, SubelementInfo> subelements = null;

            if (_main2Subelements.TryGetValue(element, out subelements))
            {
                _main2Subelements.Remove(element);
            }
            else
            {
                Guid main;
                if (_subelement2Main.TryGetValue(element, out main))
                {
                    // Removed directly so a reverse entry whose main has no map is still cleared;
                    // the loop below removes the rest of the group.
                    _subelement2Main.Remove(element);

                    if (_main2Subelements.TryGetValue(main, out subelements))
                    {
                        _main2Subelements.Remove(main);
                    }
                }
            }

            if (null != subelements)
            {
                foreach (var sub in subelements.Keys)
                {
                    _subelement2Main.Remove(sub);
                }
            }
        }

        internal void Reset(IEnumerable<Guid> elements)
        {
            foreach (var e in elements)
            {
                Reset(e);
            }
        }

        internal void ResetAll()
        {
            _main2Subelements.Clear();
            _subelement2Main.Clear();
        }

        /// <summary>
        /// Resetting first makes IntegrateElement rebuild each group from the current model instead
        /// of skipping recorded mains.
        /// </summary>
        internal void Rebuild(Autodesk.Revit.DB.Document doc, HashSet<Guid> idsToReview)
        {
            this.Reset(idsToReview);

            SteelAttDocument steelAtts = SteelModelManager.Instance.GetAttachments(doc);
            if (steelAtts == null) return;

            // Without a Revit link nothing is integrated again, although the ids were already
            // reset above.
            RvtExtLink rvtLink = steelAtts.RevitLink;
            if (rvtLink == null) return;

            foreach (var id in idsToReview)
            {
                // Only the side effect on the dictionaries is used; the returned main id is not
                // needed here.
                var main = IntegrateElement(doc, id);
            }

            //We remap only the element requested, friends and subelements are remapped elsewhere

            var intersect = idsToReview.Intersect( _main2Subelements.Keys );
            // Only requested ids that are now mains get numbered; an id that turned out to be a
            // subelement is left to be numbered elsewhere, as the comment above notes.
            foreach (var is_id in intersect)
            { 
                using (var transUnmod = new FabricationReadOnlyTransaction(doc))
                {
                    try
                    {
                        FilerObject fo = SteelModelManager.Instance.GetASObject(doc, is_id);

                    if (null != fo)
                    {
                            IDictionary<Guid, SubelementInfo> subelements = AsyncRvtDataSerializer.LoadSubelementsData(fo);

                        // The returned map is discarded because numbering changes the cached
                        // SubelementInfo objects in place.
                        BuildSubelementsIds(is_id, subelements);
                    }
                    }
                    catch (Exception x)
                    {
                        SCAssert.Assert(false, x);
                    }
                }
            }

        }

        //Synchronize will load oldDictionary from serialization if avaliable. The input argument can be null
        internal IDictionary<Guid, SubelementInfo> BuildSubelementsIds(Guid main, IDictionary<Guid, SubelementInfo> oldDictionary)
        {
            // Numbers the main's current subelements: those found in oldDictionary keep their
            // sub-id, and the rest get ids counting up from the largest old one. For example, old
            // {A:3, B:7} with current {A, C} gives A 3 and C 8, and B is left out of the result.
            IDictionary<Guid, SubelementInfo> result = new Dictionary<Guid, SubelementInfo>();

            //Compute the maximum subelement Rvt id found in old dictionary is not null
            //Only integer ids are passed to dumbo
            int maxRvt = 0;
            // maxRvt starts at 0, so with no old data, or only -1 entries, the first new id is 1
            // and -1 never lowers the maximum.
            if (null != oldDictionary)
            { 
                foreach (var s in oldDictionary.Values)
                {
                    if (maxRvt < s.rvtSubId)
                        maxRvt = s.rvtSubId;
                }
            }


            IDictionary<Guid, SubelementInfo> mapping = null;
            if ( _main2Subelements.TryGetValue(main, out mapping) )
            {
                // With a null oldDictionary, ids 1, 2, 3 and so on follow the enumeration order of
                // the cached map.
                foreach (var entry in mapping.Values)
                {
                    SubelementInfo old = null;

                    if (oldDictionary == null)
                    {
                        //Brand new subelemente which was not assigned an id
                        entry.rvtSubId = ++maxRvt;  
                    }
                    else
                    {
                        Guid guest = entry.subId;
                        if (oldDictionary.TryGetValue(guest, out old))
                        {
                            entry.rvtSubId = old.rvtSubId;
                        }
                        else
                        {
                            entry.rvtSubId = ++maxRvt;
                        }
                    }


                    // The result holds the same objects as the cached map, so callers and the
                    // cache see the same numbers.
                    result[entry.subId] = entry;
                }
            }
            else
            {
                //main not found
                SCAssert.Assert(false, "Computing subelements info for unknown main element");
            }

            return result;
        }

#endregion
	}
}
