/*
 * Holds per-document selections, lazily loaded lookup tables and caches of drawings, lines and
 * part lists fetched by web requests, with a static dictionary giving each host document hash code
 * its own context. createPartListCache requests an expanded pipe line group, orders its lines and
 * parts into a flat list of line segments and parts, recurses into branches through
 * addBranchToPartList, and stores the list with its start and end parts. compositPartListKey
 * completes keys from the current selections; part caches drop the drawing component, while line
 * and drawing lists keep it. Readers such as getLineInfo and the getAllParts methods only scan
 * what earlier create or cache calls stored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.ProcessPower.P360.Data;
using PnIDModeler.Web;
using PnIDModeler.ViewModels;
using PnIDModeler.Resources;

namespace PnIDModeler.Models
{
    /// <summary>
    /// All caches are instance fields, so two documents with separate contexts fetch and store
    /// their data independently even when they show the same project.
    /// </summary>
    public class PnIdModelerContext
    {
        public PnIdModelerContext()
        {
            // SelectedProject is cleared here because reset leaves it alone; the field-initialized
            // caches start as empty dictionaries.
            SelectedProject = null;
            reset();
        }

        /// <summary>
        /// Clears only the drawing, line and part selections; SelectedProject, SelectedBranchID and
        /// every cache are kept, so switching drawings within a project reuses data already
        /// fetched. Keys that compositPartListKey completes after a reset get null for the cleared
        /// components.
        /// </summary>
        public void reset()
        {
            SelectedDrawing = null;
            SelectedLineInfo = null;
            SelectedPart = null;
        }

        #region PnIDModelerContext Property
        /// <summary>
        /// Its Id is the default project component of completed keys and the filter for every
        /// project-scoped cache scan; getLineInfo, getStartPart(string), getEndPart(string) and the
        /// key lookups read SelectedProject.Id without a null check, so they require a selected
        /// project.
        /// </summary>
        public CloudDocProject SelectedProject { get; set; }
        /// <summary>
        /// The drawing, line and part selections supply DrawingId, LineId and PartId when
        /// compositPartListKey completes a key whose ProjectId is null.
        /// </summary>
        public DrawingInfoViewModel SelectedDrawing { get; set; }
        public LineInfoViewModel SelectedLineInfo { get; set; }
        public PartInfoViewModel SelectedPart { get; set; }
        public PnIDKey SelectedBranchID { get; set; }

        public List<ProjectItemInfo> ProjectInfos { get; set; }

        /// <summary>
        /// Lazily maps lower-cased palette entry names to bitmaps decoded from the selected
        /// project's substitution XML file. The load runs whenever the backing dictionary is null
        /// or empty, so a missing file, or one without image data, is looked for again on every
        /// read.
        /// </summary>
        public Dictionary<string, object> SubstitutionPalettesImages {
            get
            {
                if (this._SubstitutionPalettesImages == null || this._SubstitutionPalettesImages.Count < 1)
                {
                    // Assigning through the setter replaces the backing field, so the loop below
                    // fills this new dictionary and any previously returned one is left as it was.
                    this.SubstitutionPalettesImages = new Dictionary<string, object>();

                    // get SubstitutionPalettesImages.xml filepath
                    string strSubstitutionImageFileName = Utils.getSubstitutionFileName(this.SelectedProject.Id);
                    // A missing file is not an error: the fresh empty dictionary is returned as
                    // the result.
                    if (!System.IO.File.Exists(strSubstitutionImageFileName))
                        return this._SubstitutionPalettesImages;
                    using (System.IO.Stream stream = new System.IO.FileStream(strSubstitutionImageFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        var xmldoc = new System.Xml.XmlDocument();
                        xmldoc.Load(stream);
                        // The XPath //ImageData matches ImageData elements at any depth; each
                        // one's parent element supplies the name attribute that becomes the key.
                        var nodelist = xmldoc.SelectNodes("//ImageData");
                        foreach (System.Xml.XmlNode image in nodelist)
                        {
                            var parentNode = image.ParentNode;
                            string imageData = image.InnerText;
                            // Keys are lower-cased, so lookups need lower-case names; parents
                            // whose names repeat or differ only by case overwrite each other, and
                            // the last one in document order wins.
                            string name = parentNode.Attributes["name"].Value.ToLower();

                            System.Windows.Media.Imaging.BitmapImage b = new System.Windows.Media.Imaging.BitmapImage();
                            b.BeginInit();
                            // InnerText is read as base64; Convert.FromBase64String throws
                            // FormatException on text that is not base64, and nothing here catches
                            // it, so the exception leaves the getter.
                            b.StreamSource = new System.IO.MemoryStream(Convert.FromBase64String(imageData));
                            b.EndInit();
                            _SubstitutionPalettesImages[name] = b;

                        }
                    }
                }               
                return this._SubstitutionPalettesImages;
            }

            set { this._SubstitutionPalettesImages = value; }
        }
        /// <summary>
        /// Filled only as a side effect of reading PnIDClassNames2MappingType, which stores the
        /// path text getTypeFromTableId returns for each mapped table; it stays null until that
        /// getter has built the map.
        /// </summary>
        public Dictionary<string, string> PnIDClassNamesAndPath { get; internal set; }

        #endregion

        #region static member
        /// <summary>
        /// Registry of contexts keyed by a document hash code; an entry, with all of its caches,
        /// stays reachable until removePnIDModelerContext or clearAllPnIDModelerContext drops it.
        /// </summary>
        private static Dictionary<int, PnIdModelerContext> s_DocAndPnIDContext = new Dictionary<int, PnIdModelerContext>();
        /// <summary>
        /// Looks up, but never creates, the context for the host's current document; returns null
        /// when there is no host app or when no context has been registered for that hash code.
        /// </summary>
        public static PnIdModelerContext getPnIdModelerContext()
        {
            if(ClientApp.HostApp != null)
                return PnIdModelerContext.getPnIDModelerContext(ClientApp.HostApp.getCurrentRevitDocHashCode());

            return null;
        }
        /// <summary>
        /// Get-or-create: an existing context for the hash code is returned untouched, so calling
        /// this again never resets its selections or caches.
        /// </summary>
        public static PnIdModelerContext createPnIDModelerContext(int docHashCode)
        {
            PnIdModelerContext pnidContext = PnIdModelerContext.getPnIDModelerContext(docHashCode);
            if (pnidContext != null)
                return pnidContext;

            pnidContext = new PnIdModelerContext();
            PnIdModelerContext.setPnIDModelerContext(docHashCode, pnidContext);
            return pnidContext;
        }

        /// <summary>
        /// Returns null for an unregistered hash code instead of letting the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public static PnIdModelerContext getPnIDModelerContext(int docHashCode)
        {
            if (PnIdModelerContext.s_DocAndPnIDContext.ContainsKey(docHashCode))
                return s_DocAndPnIDContext[docHashCode];
            else
                return null;
        }

        /// <summary>
        /// A null context is ignored rather than stored; a non-null one replaces any context
        /// already registered for the same hash code.
        /// </summary>
        public static void setPnIDModelerContext(int docHashCode, PnIdModelerContext context)
        {
            if (context != null)
                s_DocAndPnIDContext[docHashCode] = context;
        }

        /// <summary>
        /// Removing a hash code that is not registered does nothing.
        /// </summary>
        public static void removePnIDModelerContext(int docHashCode)
        {
            if (s_DocAndPnIDContext.ContainsKey(docHashCode))
                s_DocAndPnIDContext.Remove(docHashCode);
        }

        /// <summary>
        /// Empties the registry for all documents; later getPnIdModelerContext calls return null
        /// until a context is created again.
        /// </summary>
        public static void clearAllPnIDModelerContext()
        {
            s_DocAndPnIDContext.Clear();
        }
        #endregion
        //Cache key: project ID, drawing ID
        private Dictionary<PnIDKey, ObservableCollection<DrawingInfoViewModel>> _DrawingInfoListCache = new Dictionary<PnIDKey, ObservableCollection<DrawingInfoViewModel>>();

        //Cache key: project ID, drawing ID, line ID, part ID
        private Dictionary<PnIDKey, ObservableCollection<PartInfoViewModel>> _inlinePartListCache = new Dictionary<PnIDKey, ObservableCollection<PartInfoViewModel>>();
        /// <summary>
        /// Start and end caches hold one PartInfoViewModel per key and may hold null when a group
        /// has no start or end part; like the inline list cache, their keys have DrawingId cleared.
        /// </summary>
        private Dictionary<PnIDKey, PartInfoViewModel> _endPartListCache = new Dictionary<PnIDKey, PartInfoViewModel>();
        private Dictionary<PnIDKey, PartInfoViewModel> _startPartListCache = new Dictionary<PnIDKey, PartInfoViewModel>();

        //Cache key: project ID, drawing ID, line ID
        private Dictionary<PnIDKey, ObservableCollection<LineInfoViewModel>> _LineInfoListCache = new Dictionary<PnIDKey, ObservableCollection<LineInfoViewModel>>();
        /// <summary>
        /// Project standard text per key, written only after a successful read in
        /// getProjectStandard.
        /// </summary>
        private Dictionary<PnIDKey, string> _ProjectStandard = new Dictionary<PnIDKey, string>();
        /// <summary>
        /// Table definitions per project Id, filled by GetTablesList; an entry holding null is
        /// fetched again on the next call.
        /// </summary>
        private Dictionary<string, List<Table>> _ProjectTableList = new Dictionary<string, List<Table>>();
        /// <summary>
        /// Backing map for PnIDClassNames2MappingType; an empty map counts as not built and
        /// triggers a rebuild.
        /// </summary>
        private Dictionary<string, PartRowType> _PnIDClassNames2MappingType = new Dictionary<string, PartRowType>();

        private Dictionary<string, object> _SubstitutionPalettesImages = new Dictionary<string, object>();
        /// <summary>
        /// Replaces every cache with a new empty dictionary, including the table lists, the class
        /// map and the palette images, so each is rebuilt on its next read. Selections,
        /// PnIDClassNamesAndPath and the service and property name lists are left as they are.
        /// </summary>
        public void clearCaches()
        {
            _DrawingInfoListCache = new Dictionary<PnIDKey, ObservableCollection<DrawingInfoViewModel>>();
            this._inlinePartListCache = new Dictionary<PnIDKey, ObservableCollection<PartInfoViewModel>>();
            _endPartListCache = new Dictionary<PnIDKey, PartInfoViewModel>();
            _startPartListCache = new Dictionary<PnIDKey, PartInfoViewModel>();
            _LineInfoListCache = new Dictionary<PnIDKey, ObservableCollection<LineInfoViewModel>>();
            _ProjectStandard = new Dictionary<PnIDKey, string>();
            _ProjectTableList = new Dictionary<string, List<Table>>();
            _PnIDClassNames2MappingType = new Dictionary<string, PartRowType>();
            _SubstitutionPalettesImages = new Dictionary<string, object>();
        }
        /// <summary>
        /// Lazily maps each table Id of the selected project to its PartRowType, keeping only
        /// tables that getTypeFromTableId does not classify as Unknown, and rebuilds
        /// PnIDClassNamesAndPath alongside. The rebuild repeats whenever the map is null or empty,
        /// so with no selected project or no mapped tables every read runs the table lookup again.
        /// </summary>
        public Dictionary<string, PartRowType> PnIDClassNames2MappingType
        {
            get
            {
                if (_PnIDClassNames2MappingType == null || _PnIDClassNames2MappingType.Count < 1)
                {
                    Dictionary<string, PartRowType> pnIDClassNames2MappingType = new Dictionary<string, PartRowType>();
                    Dictionary<string, string> PnIDClassNamesAndPath = new Dictionary<string, string>();
                    List<Table> tableList = GetTablesList();
                    if (tableList != null)
                    {
                        foreach (Table table in tableList)
                        {
                            string str = "";
                            // getTypeFromTableId returns the row type and writes the path text
                            // into str; only tables with a known type reach either dictionary.
                            PartRowType partRowType = PnIDUtils.getTypeFromTableId(table.Id, out str);
                            if (partRowType == PartRowType.Unknown)
                                continue;
                            pnIDClassNames2MappingType[table.Id] = partRowType;
                            PnIDClassNamesAndPath[table.Id] = str;
                        }
                    }
                    // Both dictionaries are assigned only after the loop, so if GetTablesList or
                    // the mapping throws, the previous maps stay in place.
                    this._PnIDClassNames2MappingType = pnIDClassNames2MappingType;
                    this.PnIDClassNamesAndPath = PnIDClassNamesAndPath;
                }
                return _PnIDClassNames2MappingType;
            }
            set { _PnIDClassNames2MappingType = value; }
        }

        private Dictionary<string, string> _AvailablePnIDServiceNames;
        /// <summary>
        /// Fetched from ClientApp.GetServicesList on first read and again on any read that finds
        /// the dictionary null or empty.
        /// </summary>
        public Dictionary<string, string> AvailablePnIDServiceNames
        {
            get
            {
                if (this._AvailablePnIDServiceNames == null || this._AvailablePnIDServiceNames.Count < 1)
                {
                    this._AvailablePnIDServiceNames = ClientApp.GetServicesList();
                }
                return this._AvailablePnIDServiceNames;
            }
            set { this._AvailablePnIDServiceNames = value; }
        }

        private ObservableCollection<string> _AvailablePnIDPropertyNames;
        /// <summary>
        /// Defaults to a one-item list holding the resource Tag text; an assigned non-empty
        /// collection is kept, but an assigned empty one is replaced by that default on the next
        /// read.
        /// </summary>
        public ObservableCollection<string> AvailablePnIDPropertyNames
        {
            get
            {
                if (this._AvailablePnIDPropertyNames == null || this._AvailablePnIDPropertyNames.Count < 1)
                {
                    _AvailablePnIDPropertyNames = new ObservableCollection<string>();
                    _AvailablePnIDPropertyNames.Add(ResourceMain.Tag);
                }
                return this._AvailablePnIDPropertyNames;
            }
            set { _AvailablePnIDPropertyNames = value; }
        }

        /// <summary>
        /// Finds the inline list cache key under which this part appears as a regular, non-branch
        /// entry of the selected project, and returns a copy of that key with DrawingId set to the
        /// drawing of the part's first entity link, or null when it has no links. Stored inline
        /// keys carry no DrawingId, so the copy is what adds it. When several lists match, the
        /// first one in dictionary enumeration order wins; with no match a (project, drawing,
        /// partInfo.LineId) key is built.
        /// </summary>
        public PnIDKey getBranchKeyByPartInfo(PartInfoViewModel partInfo)
        {
            string sourceDrawingId = partInfo.PartRow.EntityLinks.Count > 0 ? partInfo.PartRow.EntityLinks.ElementAt(0).DrawingId : null;
            foreach (KeyValuePair<PnIDKey, ObservableCollection<PartInfoViewModel>> kvp in _inlinePartListCache)
            {
                if (kvp.Key.ProjectId == SelectedProject.Id)
                {
                    foreach (PartInfoViewModel pVM in kvp.Value)
                    {
                        // Branch markers are skipped because a branch line also appears as a
                        // marker in its host's list; only the list where the row is a regular
                        // entry belongs to the group that actually lists that line.
                        if (!pVM.IsBranch && pVM.PartRow.Id == partInfo.PartRow.Id)
                        {
                            PnIDKey key = new PnIDKey(kvp.Key);
                            key.DrawingId = sourceDrawingId;
                            return key;
                        }
                    }
                }
            }
            return new PnIDKey(SelectedProject.Id, sourceDrawingId, partInfo.LineId);
        }

        /// <summary>
        /// Returns the (project, drawing, line) key of the group whose inline list holds this part
        /// as a regular entry. Branch markers, and start or end entries that are pipe lines, carry
        /// the LineId of the group that listed them rather than of the line they name, so for them
        /// every cached drawing, each drawing's cached line list and each line's inline list are
        /// searched. Other parts, and searches that find nothing, get a key built from the part's
        /// own LineId and first entity link drawing.
        /// </summary>
        public PnIDKey getLineKeyByPartInfo(PartInfoViewModel partInfo)
        {
            string sourceDrawingId = partInfo.PartRow.EntityLinks.Count > 0 ? partInfo.PartRow.EntityLinks.ElementAt(0).DrawingId : null;
            if (partInfo.IsBranch || (partInfo.EndType != PartInfoViewModel.PartEndType.Inline && partInfo.RowType == PartRowType.PipeLines))
            {//branch part need searching all cached PartList to find the LineId

                PnIDKey projectKey = PnIDKey.NewProjectIdKey(this.SelectedProject.Id);

                // Only cached data is scanned: without a cached drawing list for the project, or a
                // line list for a drawing, those drawings and lines are skipped and the fallback
                // key is returned.
                ObservableCollection<DrawingInfoViewModel> drawingInfoList = this.getDrawingInfoList(projectKey);
                if (drawingInfoList != null)
                {
                    foreach (DrawingInfoViewModel drawing in drawingInfoList)
                    {
                        PnIDKey key = new PnIDKey(projectKey.ProjectId, drawing.DrawingId);
                        ObservableCollection<LineInfoViewModel> lineInfoList = this.getLineInfoList(key);
                        if (lineInfoList != null)
                        {
                            foreach (LineInfoViewModel li in lineInfoList)
                            {
                                PnIDKey key2 = new PnIDKey(projectKey.ProjectId, drawing.DrawingId, li.LineId);
                                // getInlinePartList clears DrawingId, so a line's list is found
                                // whatever drawing is being scanned; key2 therefore names the
                                // first drawing, in the DrawingName order of the cached list,
                                // whose line list contains that line.
                                ObservableCollection<PartInfoViewModel> partInfoList = this.getInlinePartList(key2);
                                if (partInfoList != null)
                                {
                                    foreach (PartInfoViewModel part in partInfoList)
                                    {
                                        if (!part.IsBranch && part.PartRow.Id == partInfo.PartRow.Id)
                                        {
                                            return key2;
                                        }
                                    }
                                }
                            }
                        }


                    }
                }
            }

            //not isBranch
            return new PnIDKey(SelectedProject.Id, sourceDrawingId, partInfo.LineId);
        }

        /// <summary>
        /// Finds the LineInfoViewModel of the group a part belongs to. For branch markers and pipe
        /// line start or end entries, the real LineId comes from the first cached non-branch inline
        /// entry of the selected project for the same row, and null is returned when there is none;
        /// other parts use their own LineId. The line is then looked up in the list cached for the
        /// project and the drawing of the part's first entity link, so null also results when that
        /// list was never cached or lacks the line.
        /// </summary>
        public LineInfoViewModel getLineInfo(PartInfoViewModel partInfo)
        {
            string lineId = partInfo.LineId;
            if (partInfo.IsBranch || (partInfo.EndType != PartInfoViewModel.PartEndType.Inline && partInfo.RowType == PartRowType.PipeLines))
            {//branch part need searching all cached PartList to find the LineId

                bool isFound = false;
                foreach (KeyValuePair<PnIDKey, ObservableCollection<PartInfoViewModel>> kvp in _inlinePartListCache)
                {
                    if (kvp.Key.ProjectId == SelectedProject.Id)
                    {
                        foreach (PartInfoViewModel pVM in kvp.Value)
                        {
                            if (!pVM.IsBranch && pVM.PartRow.Id == partInfo.PartRow.Id)
                            {
                                lineId = pVM.LineId;
                                isFound = true;
                                break;
                            }
                        }
                        // Leaving the outer scan as well keeps a later cache entry from
                        // overwriting the lineId already found.
                        if (isFound)
                            break;
                    }
                }
                if (!isFound)
                    return null;
            }


            string sourceDrawingId = partInfo.PartRow.EntityLinks.Count > 0 ? partInfo.PartRow.EntityLinks.ElementAt(0).DrawingId : null;
            PnIDKey key = new PnIDKey(SelectedProject.Id, sourceDrawingId);
            ObservableCollection<LineInfoViewModel> lineInfoList = this.getLineInfoList(key);
            if (lineInfoList == null)
                return null;
            foreach (LineInfoViewModel line in lineInfoList)
            {
                if (line.LineId == lineId)
                    return line;
            }

            return null;
        }

        /// <summary>
        /// Completes a key from the current selections, but only along a chain of missing
        /// components: ProjectId must be null for anything to be filled, DrawingId must then be
        /// null for the line to be filled, and so on. Example: a null key with selections P, D, L
        /// and no part gives (P, D, L, null); a key (null, D2, null, null) gives (P, D2, null,
        /// null); any key with ProjectId set comes back as an unchanged copy. The result is always
        /// a freshly constructed key.
        /// </summary>
        public PnIDKey compositPartListKey(PnIDKey key)
        {
            string selectedProjectId = key != null && key.ProjectId != null ? key.ProjectId :
                                    (this.SelectedProject != null ? SelectedProject.Id : null);
            string selectedDrawingId = key != null && key.DrawingId != null ? key.DrawingId :
                    (this.SelectedDrawing != null ? SelectedDrawing.DrawingId : null);
            string selectedLineId = key != null && key.LineId != null ? key.LineId :
                    (this.SelectedLineInfo != null ? SelectedLineInfo.LineId : null);
            string selectedPartId = key != null && key.PartId != null ? key.PartId :
                    (this.SelectedPart != null ? SelectedPart.PartId : null);

            // Working on a new key keeps the caller's key intact when components are filled here
            // or when the part cache methods clear DrawingId.
            PnIDKey cachekey = key != null ? new PnIDKey(key) : new PnIDKey();

            if (cachekey.ProjectId == null)
            {
                cachekey.ProjectId = selectedProjectId;
                if (cachekey.DrawingId == null)
                {
                    cachekey.DrawingId = selectedDrawingId;
                    if (cachekey.LineId == null)
                    {
                        cachekey.LineId = selectedLineId;
                        if (cachekey.PartId == null)
                        {
                            cachekey.PartId = selectedPartId;
                        }
                    }
                }
            }
            return cachekey;
        }

        public ObservableCollection<PartInfoViewModel> getInlinePartList(PnIDKey plkey = null)
        {
            PnIDKey cachekey = this.compositPartListKey(plkey);
            // Inline lists are stored and read with DrawingId null, so one line group's list
            // serves every drawing of the project; reads must complete the key the same way
            // cacheInlinePartList did to hit the entry.
            cachekey.DrawingId = null;
            if (cachekey != null && this._inlinePartListCache.ContainsKey(cachekey))
                return this._inlinePartListCache[cachekey];
            return null;
        }

        /// <summary>
        /// Stores the list object itself, not a copy, so changes made through any returned
        /// reference are seen by every later reader of this key.
        /// </summary>
        public void cacheInlinePartList(ObservableCollection<PartInfoViewModel> partList, PnIDKey plkey)
        {
            PnIDKey cachekey = this.compositPartListKey(plkey);
            cachekey.DrawingId = null;
            if (cachekey != null)
                this._inlinePartListCache[cachekey] = partList;
        }

        /// <summary>
        /// Returns null both when no entry exists and when null was cached because the group had no
        /// start part.
        /// </summary>
        public PartInfoViewModel getStartPart(PnIDKey plkey = null)
        {
            PnIDKey cachekey = this.compositPartListKey(plkey);
            cachekey.DrawingId = null;
            if (cachekey != null && this._startPartListCache.ContainsKey(cachekey))
                return this._startPartListCache[cachekey];
            return null;
        }

        /// <summary>
        /// Collects every cached start entry of the selected project whose row Id equals id; a part
        /// that starts several groups or branches appears once per cache entry, and an empty
        /// collection means none matched.
        /// </summary>
        public ObservableCollection<PartInfoViewModel> getStartPart(string id)
        { 
            ObservableCollection<PartInfoViewModel> partInfoList = new ObservableCollection<PartInfoViewModel>();
            foreach (var pair in _startPartListCache)
            {
                if (pair.Key.ProjectId == this.SelectedProject.Id)
                {
                    if (pair.Value != null && (pair.Value.PartRow.Id == id))
                        partInfoList.Add(pair.Value);
                }
            }
            return partInfoList;
        }

        /// <summary>
        /// Null parts are stored as values too; the key is completed and stripped of DrawingId
        /// exactly as in cacheInlinePartList, so a group's list and its start entry share one key.
        /// </summary>
        public void cacheStartPart(PartInfoViewModel part, PnIDKey plkey = null)
        {
            PnIDKey cachekey = this.compositPartListKey(plkey);
            cachekey.DrawingId = null;

            if (cachekey != null)
                this._startPartListCache[cachekey] = part;
        }

        /// <summary>
        /// Same drawing-free lookup as getStartPart, returning null for a missing entry and for a
        /// cached null alike.
        /// </summary>
        public PartInfoViewModel getEndPart(PnIDKey plkey = null)
        {
            PnIDKey cachekey = this.compositPartListKey(plkey);
            cachekey.DrawingId = null;

            if (cachekey != null && this._endPartListCache.ContainsKey(cachekey))
                return this._endPartListCache[cachekey];
            return null;
        }

        /// <summary>
        /// Same search as getStartPart(string), over the end part cache.
        /// </summary>
        public ObservableCollection<PartInfoViewModel> getEndPart(string id)
        {
            ObservableCollection<PartInfoViewModel> partInfoList = new ObservableCollection<PartInfoViewModel>();
            foreach (var pair in _endPartListCache)
            {
                if (pair.Key.ProjectId == this.SelectedProject.Id)
                {
                    if (pair.Value != null && (pair.Value.PartRow.Id == id))
                        partInfoList.Add(pair.Value);
                }
            }
            return partInfoList;
        }

        /// <summary>
        /// Uses the same key treatment as cacheStartPart, so a group's inline list, start entry and
        /// end entry all sit under one key.
        /// </summary>
        public void cacheEndPart(PartInfoViewModel part, PnIDKey plkey = null)
        {
            PnIDKey cachekey = this.compositPartListKey(plkey);
            cachekey.DrawingId = null;
            if (cachekey != null)
                this._endPartListCache[cachekey] = part;
        }

        /// <summary>
        /// Decides whether a part is a reducer from its PnPClassName property by walking that
        /// class's table and its base tables, returning true once any of them has the Id Reducers.
        /// A non-string or null property value gives null and false; an absent property leaves an
        /// empty name that still goes through the table lookup.
        /// </summary>
        public bool isReducer(PnIdPart pnIdPart)
        {
            string strClassName = "";
            if (pnIdPart.Properties.ContainsKey("PnPClassName") && pnIdPart.Properties["PnPClassName"] != null)
            {
                strClassName = pnIdPart.Properties["PnPClassName"] as string;

            }

            bool isReducer = false;
            if (strClassName != null)
            {
                // GetTablesToBase relies on GetTablesList, so the first use for a project may
                // issue the table list web request.
                List<Table> tableList = this.GetTablesToBase(strClassName);

                foreach (Table table in tableList)
                {
                    // CompareTo is case-sensitive here, unlike GetTable's case-insensitive match.
                    if (table.Id.CompareTo("Reducers") == 0)
                    {
                        isReducer = true;
                        break;
                    }
                }
            }

            return isReducer;
        }

        /// <summary>
        /// Maps a row's PnPClassName through getTypeFromTableId and discards the path output; a
        /// non-string class name gives Unknown without calling the mapper.
        /// </summary>
        private PartRowType getPartRowType(Row partRow)
        {

            string strClassName = "";
            if (partRow.Properties.ContainsKey("PnPClassName") && partRow.Properties["PnPClassName"] != null)
            {
                strClassName = partRow.Properties["PnPClassName"] as string;

            }

            PartRowType type = PartRowType.Unknown;
            if (strClassName != null)
            {
                string strPath = string.Empty;
                type = PnIDUtils.getTypeFromTableId(strClassName, out strPath);

            }
            return type;
        }

        /// <summary>
        /// Two lines count as welded when each points at the other from opposite ends: line1's
        /// first start part is line2 and line2's first end part is line1, or the mirror case.
        /// Example: A.StartParts[0] is B and B.EndParts[0] is A gives true; if only one side holds
        /// the reference the result is false. Only the first part of each end list is compared.
        /// </summary>
        private bool isWeldedConnected(PnIdLine line1, PnIdLine line2)
        {
            if (line1.StartParts != null && line1.StartParts.Count > 0 && line2.EndParts != null && line2.EndParts.Count > 0 && line1.StartParts.ElementAt(0).Id == line2.Id && line2.EndParts.ElementAt(0).Id == line1.Id)
            {
                return true;
            }
            else if (line2.StartParts != null && line2.StartParts.Count > 0 && line1.EndParts != null && line1.EndParts.Count > 0 && line2.StartParts.ElementAt(0).Id == line1.Id && line1.EndParts.ElementAt(0).Id == line2.Id)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reports whether following pnIdLine in one direction reaches another group line through
        /// something other than a weld. Forward looks at the first start part, backward at the
        /// first end part. A non-welded group line there gives true; a welded one is crossed by
        /// hopping past that line's far end to the line meeting it; a reducer is crossed to the
        /// line on its other side. loopDepth caps the recursion, so a cyclic group gives false
        /// after at most 51 levels.
        /// </summary>
        public bool isConnectToOtherLineInSameGroup(PnIdLineGroup expandedLineGroup, PnIdLine pnIdLine, bool bForward, int loopDepth)
        {
            if (loopDepth > 50)
                return false;
            loopDepth++;

            if (pnIdLine == null || expandedLineGroup == null || expandedLineGroup.Lines == null || expandedLineGroup.Lines.Count < 1)
                return false;

            if (bForward)
            {
                if (pnIdLine.StartParts != null && pnIdLine.StartParts.Count > 0)
                {
                    PnIdPart linkPart = pnIdLine.StartParts.ElementAt(0);
                    PnIdLine linkLine = this.findLineInLineGroup(linkPart, expandedLineGroup);
                    if (linkLine != null)
                    {
                        //check line relationship
                        if (isWeldedConnected(pnIdLine, linkLine))//connected by welding
                        {
                            if (linkLine.StartParts != null && linkLine.StartParts.Count > 0)
                            {
                                //skip welding
                                PnIdLine weldLine;
                                if (findConnectedLine(linkLine.StartParts.ElementAt(0), expandedLineGroup, out weldLine, false) && weldLine != null)
                                {
                                    return isConnectToOtherLineInSameGroup(expandedLineGroup, weldLine, bForward, loopDepth);
                                }
                            }

                            // A welded chain whose far end is open, or meets no further group
                            // line, gives false, so the line is not reported as joined to another
                            // line.
                            return false;
                        }
                        else//connected by other type of parts
                        {
                            return true;
                        }
                    }
                    else if (isReducer(linkPart))
                    {
                        // The reducer is crossed by finding the group line that ends at it; if
                        // none does, control falls through to the final false.
                        PnIdLine weldLine;
                        if (findConnectedLine(linkPart, expandedLineGroup, out weldLine, false) && weldLine != null)
                        {
                            return isConnectToOtherLineInSameGroup(expandedLineGroup, weldLine, bForward, loopDepth);
                        }
                    }
                }
            }
            else
            {
                // Mirror of the forward case: end parts are examined, and the weld and reducer
                // hops search for lines that start at the part.
                if (pnIdLine.EndParts != null && pnIdLine.EndParts.Count > 0)
                {
                    PnIdPart linkPart = pnIdLine.EndParts.ElementAt(0);
                    PnIdLine linkLine = this.findLineInLineGroup(linkPart, expandedLineGroup);
                    if (linkLine != null)
                    {
                        //check line relationship
                        if (isWeldedConnected(pnIdLine, linkLine))//connected by welding
                        {
                            if (linkLine.EndParts != null && linkLine.EndParts.Count > 0)
                            {
                                //skip welding
                                PnIdLine weldLine;
                                if (findConnectedLine(linkLine.EndParts.ElementAt(0), expandedLineGroup, out weldLine, true) && weldLine != null)
                                {
                                    return isConnectToOtherLineInSameGroup(expandedLineGroup, weldLine, bForward, loopDepth);
                                }
                            }

                            return false;
                        }
                        else//connected by other type of parts
                        {
                            return true;
                        }
                    }
                    else if (isReducer(linkPart))
                    {
                        PnIdLine weldLine;
                        if (findConnectedLine(linkPart, expandedLineGroup, out weldLine, true) && weldLine != null)
                        {
                            return isConnectToOtherLineInSameGroup(expandedLineGroup, weldLine, bForward, loopDepth);
                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Checks one direction only: forward when the line has start parts, otherwise backward
        /// when it has end parts, with the depth count starting at zero; a line with start parts is
        /// judged solely by its start side, and one with neither gives false.
        /// </summary>
        public bool isConnectToOtherLineInSameGroup(PnIdLineGroup expandedLineGroup, PnIdLine pnIdLine)
        {

            if (pnIdLine == null || expandedLineGroup == null || expandedLineGroup.Lines == null || expandedLineGroup.Lines.Count < 1)
                return false;
            if (pnIdLine.StartParts != null && pnIdLine.StartParts.Count > 0)
            {
                return isConnectToOtherLineInSameGroup(expandedLineGroup, pnIdLine, true, 0);
            }
            else if (pnIdLine.EndParts != null && pnIdLine.EndParts.Count > 0)
            {
                return isConnectToOtherLineInSameGroup(expandedLineGroup, pnIdLine, false, 0);
            }

            return false;
        }

        /// <summary>
        /// Used by adjustFirstAndLastLine and createPartListCache to leave out lines whose checked
        /// side joins another group line directly or through reducers.
        /// </summary>
        public bool isBranchOrByPath(PnIdLine pnIdLine, PnIdLineGroup expandedLineGroup)
        {
            if (pnIdLine == null || expandedLineGroup == null || expandedLineGroup.Lines == null || expandedLineGroup.Lines.Count < 1)
                return false;

            if (this.isConnectToOtherLineInSameGroup(expandedLineGroup, pnIdLine))
                return true;

            return false;
        }

        /// <summary>
        /// Chooses the lines that open and close the main run of an expanded group, starting from
        /// the first and last elements. A non-ignored line becomes first when its first start part
        /// is a pipe line outside the group or a part that is neither a pipe line nor a reducer;
        /// the last line is chosen the same way from end parts. Branch or bypass lines and chosen
        /// lines go to IgnoredList. Missing choices fall back to a remaining line with no start or
        /// no end parts, and a missing last line becomes firstLine.
        /// </summary>
        public void adjustFirstAndLastLine(PnIdLineGroup expandedLineGroup, out PnIdLine firstLine, out PnIdLine lastLine)
        {
            firstLine = expandedLineGroup.Lines.ElementAt(0);
            lastLine = expandedLineGroup.Lines.ElementAt(expandedLineGroup.Lines.Count - 1);
            if (expandedLineGroup.Lines.Count == 1)
                return;

            ICollection<PnIdLine> IgnoredList = new ObservableCollection<PnIdLine>();
            bool bFoundNewFirstLine = false;
            bool bFoundNewLastLine = false;
            // Example: lines [A, B, C] where A starts at non-pipe part P, B's ends are the group
            // lines A and C, and C ends at non-pipe part Q: A becomes first and C last, while B
            // qualifies for neither because both its neighbours are inside the group.
            foreach (PnIdLine line in expandedLineGroup.Lines)
            {
                if (isBranchOrByPath(line, expandedLineGroup))
                {
                    IgnoredList.Add(line);
                    continue;
                }

                // Once set, the flag stops later lines from replacing the choice, so list order
                // decides between several qualifying lines; the continue keeps a line chosen as
                // first from also being chosen as last in this pass.
                if (!bFoundNewFirstLine && line.StartParts != null && line.StartParts.Count > 0)
                {
                    PnIdPart startPart = line.StartParts.ElementAt(0);
                    if (startPart != null)
                    {
                        if (getPartRowType(startPart) == PartRowType.PipeLines)
                        {
                            // A start part that is a pipe line inside the group means the run
                            // continues before this line, so it cannot be first.
                            PnIdLine lineToStart = this.findLineInLineGroup(startPart, expandedLineGroup);
                            if (lineToStart == null)
                            {
                                IgnoredList.Add(line);
                                firstLine = line;
                                bFoundNewFirstLine = true;
                                continue;
                            }
                        }
                        else if (!isReducer(startPart))
                        {
                            IgnoredList.Add(line);
                            firstLine = line;
                            bFoundNewFirstLine = true;
                            continue;
                        }
                    }
                }

                if (!bFoundNewLastLine && line.EndParts != null && line.EndParts.Count > 0)
                {
                    PnIdPart endPart = line.EndParts.ElementAt(0);
                    if (endPart != null)
                    {
                        if (getPartRowType(endPart) == PartRowType.PipeLines)
                        {
                            PnIdLine lineToEnd = this.findLineInLineGroup(endPart, expandedLineGroup);
                            if (lineToEnd == null)
                            {
                                IgnoredList.Add(line);
                                lastLine = line;
                                bFoundNewLastLine = true;
                            }
                        }
                        else if (!isReducer(endPart))
                        {
                            IgnoredList.Add(line);
                            lastLine = line;
                            bFoundNewLastLine = true;
                        }
                    }
                }
            }

            // The fallback pass looks only at lines not ignored or chosen, taking the first with
            // an empty start list as first line and the first with an empty end list as last line.
            if (!bFoundNewFirstLine || !bFoundNewLastLine)
            {
                foreach (PnIdLine line in expandedLineGroup.Lines)
                {
                    if (!IgnoredList.Contains(line))
                    {
                        //not added, use a candidator

                        if (!bFoundNewFirstLine)
                        {
                            if (line.StartParts == null || line.StartParts.Count == 0)
                            {
                                firstLine = line;
                                bFoundNewFirstLine = true;
                                continue;
                            }
                        }

                        if (!bFoundNewLastLine)
                        {
                            if (line.EndParts == null || line.EndParts.Count == 0)
                            {
                                lastLine = line;
                                bFoundNewLastLine = true;
                            }
                        }
                    }
                }
            }
            // With no last line found, the run starts and ends on the same line, which
            // createPartListCache then lists only once.
            if (!bFoundNewLastLine)
            {
                lastLine = firstLine;
            }
        }

        /// <summary>
        /// Linear scan that returns true for the first entry whose row Id equals the part's Id, and
        /// false for a null part.
        /// </summary>
        private bool isPartAddedToPartList(ObservableCollection<PartInfoViewModel> partList, PnIdPart pnidPart)
        {
            if (pnidPart == null)
                return false;
            foreach (PartInfoViewModel pVM in partList)
            {
                if (pVM.PartRow.Id == pnidPart.Id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Walks back from a branch line across chained reducers: while the line's first start part
        /// is a reducer and some group line ends at it, the search moves to that line. It returns
        /// true with startLine as the last line reached and startPart as that line's first start
        /// part, including a reducer no line ends at; it returns false with startPart null when the
        /// line has no start parts or its first one is null.
        /// </summary>
        private bool findBranchStartPart(PnIdLineGroup expandedLineGroup, PnIdLine connectedLineInBranch, out PnIdPart startPart, out PnIdLine startLine)
        {
            startLine = connectedLineInBranch;
            startPart = null;
            if (connectedLineInBranch.StartParts != null && connectedLineInBranch.StartParts.Count > 0)
            {
                startPart = connectedLineInBranch.StartParts.ElementAt(0);
                if (startPart != null)
                {
                    if (isReducer(startPart))
                    {
                        PnIdLine startReducerConnectedLine = null;
                        if (findConnectedLine(connectedLineInBranch.StartParts.ElementAt(0), expandedLineGroup, out startReducerConnectedLine, false) && startReducerConnectedLine != null)
                        {
                            return findBranchStartPart(expandedLineGroup, startReducerConnectedLine, out startPart, out startLine);
                        }
                        else
                        {
                            startPart = connectedLineInBranch.StartParts.ElementAt(0);
                            return true;
                        }
                    }
                    else
                    {
                        startPart = connectedLineInBranch.StartParts.ElementAt(0);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Builds and caches the part list of one branch hanging off hostLine; the branch is the
        /// group line whose Id equals connectedPartInBranch's Id, and without one nothing is
        /// cached. If the branch does not start at hostLine its parts are listed from its real
        /// start and the host becomes its end entry; otherwise they are listed away from the host
        /// and the host becomes its start entry, positioned by hostLineIndex. loopDepth stops
        /// nesting after 21 levels. Entries go to a local list, not the partList argument, so each
        /// branch gets its own cache entry.
        /// </summary>
        private void addBranchToPartList(PnIdLineGroup expandedLineGroup, ObservableCollection<PartInfoViewModel> partList, PnIDKey key, PnIdLine hostLine, int hostLineIndex, PnIdPart connectedPartInBranch, int loopDepth)
        {
            if (loopDepth > 20)
                return;
            loopDepth++;

            ObservableCollection<PartInfoViewModel> tmpPartList = new ObservableCollection<PartInfoViewModel>();

            PartInfoViewModel newStartPartInfo = null;
            PartInfoViewModel newEndPartInfo = null;
            //Add branch part list
            PnIdLine line = findLineInLineGroup(connectedPartInBranch, expandedLineGroup);
            if (line == null)//branch connectted by byPath
                return;
            bool needReverse = true;
            if (line.StartParts != null && line.StartParts.Count > 0 && line.StartParts.ElementAt(0).Id == hostLine.Id)
                needReverse = false;

            if (needReverse == true)//direct
            {
                addStartBranchToPartList(expandedLineGroup, tmpPartList, key, hostLine, line, loopDepth, out newStartPartInfo);

                newEndPartInfo = new PartInfoViewModel(key.LineId, hostLine, PartRowType.PipeLines, hostLineIndex, PartInfoViewModel.PartEndType.End, false, false);
            }
            else
            {
                addEndBranchToPartList(expandedLineGroup, tmpPartList, key, hostLine, line, loopDepth, out newEndPartInfo);

                newStartPartInfo = new PartInfoViewModel(key.LineId, hostLine, PartRowType.PipeLines, hostLineIndex, PartInfoViewModel.PartEndType.Start, false, false);
            }
            // The branch key copies the host group's project, line and part and adds the branch
            // part Id as a fifth constructor argument, so branches of one host get keys that
            // differ in that component, while getAllPartsByLineGroup, matching on LineId, still
            // returns them with the host's list.
            PnIDKey branchKey = new PnIDKey(key.ProjectId, null, key.LineId, key.PartId, connectedPartInBranch.Id);
            cacheInlinePartList(tmpPartList, branchKey);
            cacheStartPart(newStartPartInfo, branchKey);
            cacheEndPart(newEndPartInfo, branchKey);
        }

     
        /// <summary>
        /// Lists a branch that flows into the host, starting from its real beginning:
        /// findBranchStartPart walks back across reducers, a known start part becomes the start
        /// entry, and the listing is handed to addEndBranchToPartList from that beginning line,
        /// whose end entry is discarded because the caller makes the host the end.
        /// </summary>
        private void addStartBranchToPartList(PnIdLineGroup expandedLineGroup, ObservableCollection<PartInfoViewModel> partList, PnIDKey key, PnIdLine hostLine, PnIdLine connectedLineInBranch, int loopDepth, out PartInfoViewModel startPartInfo)
        {
            startPartInfo = null;

            PnIdPart startPart;
            PnIdLine startLine;
            if (findBranchStartPart(expandedLineGroup, connectedLineInBranch, out startPart, out startLine))
            {
                if (startLine != null && startLine.StartParts != null && startLine.StartParts.Count > 0)
                {
                    PartRowType startPartTypeOfBranch = getPartRowType(startLine.StartParts.ElementAt(0));
                    if (startPartTypeOfBranch != PartRowType.Unknown)
                    {
                        // For a pipe line start, the index is the 1-based position of startLine
                        // among that pipe line's inline parts, found by counting until the match.
                        // Example: startLine third in the list gives 3; if it is absent the count
                        // ends at the list length, and it stays 0 when the start pipe line is
                        // outside the group.
                        int branchLineIndex = 0;
                        if (startPartTypeOfBranch == PartRowType.PipeLines)
                        {
                            PnIdLine tmpLine = findLineInLineGroup(startPart, expandedLineGroup);
                            if (tmpLine != null)
                            {
                                foreach (PnIdPart part in tmpLine.InlineParts)
                                {

                                    branchLineIndex++;
                                    if (part.Id == startLine.Id)
                                        break;
                                }
                            }
                        }

                        PartInfoViewModel startPartInfoVM = new PartInfoViewModel(key.LineId, startLine.StartParts.ElementAt(0), startPartTypeOfBranch,
                        branchLineIndex, PartInfoViewModel.PartEndType.Start, false, false);
                        startPartInfo = startPartInfoVM;
                    }
                }

                if (startLine != null)
                {
                    PartInfoViewModel endPartInfoDummy = null;
                    addEndBranchToPartList(expandedLineGroup, partList, key, hostLine, startLine, loopDepth, out endPartInfoDummy);
                }
            }
        }
        /// <summary>
        /// Lists a line and everything reached through its end parts into partList, skipping
        /// hostLine wherever it shows up among inline parts. Each known non-pipe part is followed
        /// by a line entry with the next segment number; each inline pipe line in the group that is
        /// neither welded to the current line nor looping back to the host becomes a branch marker
        /// plus segment entry and is expanded recursively. The line's end decides endPartInfo, and
        /// a reducer end continues the listing into the line starting at that reducer.
        /// </summary>
        private void addEndBranchToPartList(PnIdLineGroup expandedLineGroup, ObservableCollection<PartInfoViewModel> partList, PnIDKey key, PnIdLine hostLine, PnIdLine connectedLineInBranch, int loopDepth, out PartInfoViewModel endPartInfo)
        {
            endPartInfo = null;

            PartInfoViewModel linePartInfo = new PartInfoViewModel(key.LineId, connectedLineInBranch, PartRowType.PipeLines, 0,
                     PartInfoViewModel.PartEndType.Inline, false, false);

            partList.Add(linePartInfo);


            // Segment numbering: entry 0 is the line before its first listed part, and each listed
            // part or branch advances the number. Example: inline parts [valve, unknown part,
            // branch line] give line#0, valve, line#1, branch, line#2; the Unknown part is dropped
            // without advancing the count.
            int InLinePartIndex = 1;
            PnIdPart lastPart = null;
            foreach (PnIdPart part in connectedLineInBranch.InlineParts)
            {

                if (part.Id != hostLine.Id)
                {
                    PartRowType partType = getPartRowType(part);
                    if (partType != PartRowType.PipeLines)//is a part
                    {
                        if (partType != PartRowType.Unknown)
                        {
                            PartInfoViewModel partInfo = new PartInfoViewModel(key.LineId, part, partType, -1,
                                PartInfoViewModel.PartEndType.Inline, false, false);
                            partList.Add(partInfo);
                            PartInfoViewModel lineAfterPartInfo = new PartInfoViewModel(key.LineId, connectedLineInBranch, PartRowType.PipeLines,
                                                            InLinePartIndex, PartInfoViewModel.PartEndType.Inline, false, false);
                            partList.Add(lineAfterPartInfo);
                            InLinePartIndex++;
                        }
                        continue;
                    }

                    bool bUnFinished = false;
                    PnIdLine tmp_line = findLineInLineGroup(part, expandedLineGroup);
                    if (tmp_line == null)
                    {
                        //doesn't know, end part visible is not valid
                        bUnFinished = true;

                    }
                    else if (isWeldedConnected(connectedLineInBranch, tmp_line) || checkLoop(hostLine, tmp_line))
                    {
                        // Welded neighbours continue the same run rather than branching off it,
                        // and checkLoop keeps a line whose inline parts include one of the host's
                        // start parts from being expanded, which would recurse back into the host.
                        continue;

                    }

                    // A pipe line outside the group is still listed as a branch marker, flagged
                    // unfinished, but is not expanded.
                    PartInfoViewModel branchPart = new PartInfoViewModel(key.LineId, part, partType, -1,
                            PartInfoViewModel.PartEndType.Inline, true, bUnFinished);
                    partList.Add(branchPart);
                    PartInfoViewModel linePartInfo2 = new PartInfoViewModel(key.LineId, connectedLineInBranch, PartRowType.PipeLines,
                                                    InLinePartIndex, PartInfoViewModel.PartEndType.Inline, false, false);
                    partList.Add(linePartInfo2);
                    if (tmp_line != null)
                    {
                        addBranchToPartList(expandedLineGroup, partList, key, connectedLineInBranch, InLinePartIndex, part, loopDepth);
                    }
                    InLinePartIndex++;

                }
            }

            if (connectedLineInBranch.EndParts != null && connectedLineInBranch.EndParts.Count > 0)
            {
                PartRowType endPartTypeOfBranch = getPartRowType(connectedLineInBranch.EndParts.ElementAt(0));

                // A pipe line end becomes the end entry, indexed by this line's 1-based position
                // in that pipe line's inline parts and flagged unfinished when that pipe line is
                // outside the group.
                if (endPartTypeOfBranch == PartRowType.PipeLines)
                {
                    int branchLineIndex = 0;
                    bool bUnFinished = false;
                    PnIdLine tmpLine = findLineInLineGroup(connectedLineInBranch.EndParts.ElementAt(0), expandedLineGroup);
                    if (tmpLine == null)
                    {
                        bUnFinished = true;
                    }
                    else
                    {
                        foreach (PnIdPart part in tmpLine.InlineParts)
                        {

                            branchLineIndex++;
                            if (part.Id == connectedLineInBranch.Id)
                                break;
                        }
                    }

                    endPartInfo = new PartInfoViewModel(key.LineId, connectedLineInBranch.EndParts.ElementAt(0), endPartTypeOfBranch,
                    branchLineIndex, PartInfoViewModel.PartEndType.End, false, bUnFinished);
                }
                else if (endPartTypeOfBranch == PartRowType.Reducer)
                {
                    // A reducer end is listed inline and kept as lastPart so the loop below
                    // continues into the line that starts at it; endPartInfo then comes only from
                    // that continuation.
                    lastPart = connectedLineInBranch.EndParts.ElementAt(0);

                    PartInfoViewModel reducerPart = new PartInfoViewModel(key.LineId, connectedLineInBranch.EndParts.ElementAt(0), endPartTypeOfBranch,
                        -1, PartInfoViewModel.PartEndType.Inline, false, false);
                    partList.Add(reducerPart);
                }
                else
                {
                    // Any other end, Unknown types included, becomes the end entry with index -1.
                    endPartInfo = new PartInfoViewModel(key.LineId, connectedLineInBranch.EndParts.ElementAt(0), endPartTypeOfBranch,
                    -1, PartInfoViewModel.PartEndType.End, false, false);
                }
            }


            PnIdLine nextLineInBranch = null;
            // The first reducer's Id is kept so the loop stops if the chain leads back to it; a
            // null lastPart makes findConnectedLine fail, so the loop never starts.
            string sLastPartId = lastPart?.Id;
            while (findConnectedLine(lastPart, expandedLineGroup, out nextLineInBranch, true))
            {
                // Clearing lastPart ends the chain after this line unless the line has an end part
                // to carry on from.
                lastPart = null;
                PartInfoViewModel nextLinePartInfo = new PartInfoViewModel(key.LineId, nextLineInBranch, PartRowType.PipeLines, 0,
                                     PartInfoViewModel.PartEndType.Inline, false, false);
                partList.Add(nextLinePartInfo);


                InLinePartIndex = 1;
                foreach (PnIdPart part in nextLineInBranch.InlineParts)
                {
                    if (part.Id != hostLine.Id)
                    {
                        PartRowType partType = getPartRowType(part);
                        if (partType != PartRowType.PipeLines) //is a part
                        {
                            if (partType != PartRowType.Unknown)
                            {
                                PartInfoViewModel inlinePart = new PartInfoViewModel(key.LineId, part, partType,-1,
                                    PartInfoViewModel.PartEndType.Inline, false, false);
                                partList.Add(inlinePart);
                                PartInfoViewModel linePartInfo2 = new PartInfoViewModel(key.LineId, nextLineInBranch, PartRowType.PipeLines,
                                                                InLinePartIndex, PartInfoViewModel.PartEndType.Inline, false, false);
                                partList.Add(linePartInfo2);
                                InLinePartIndex++;
                            }

                            continue;
                        }
                        else //is a line
                        {
                            bool bUnFinished = false;
                            PnIdLine tmp_line = findLineInLineGroup(part, expandedLineGroup);
                            if (tmp_line == null)
                            {
                                //doesn't know, end part visible is not valid
                                bUnFinished = true;
                            }
                            else if (isWeldedConnected(nextLineInBranch, tmp_line) || checkLoop(hostLine, tmp_line))
                            {
                                continue;
                            }

                            PartInfoViewModel branchPart = new PartInfoViewModel(key.LineId, part, partType, -1,
                                    PartInfoViewModel.PartEndType.Inline, true, bUnFinished);
                            partList.Add(branchPart);
                            PartInfoViewModel linePartInfo2 = new PartInfoViewModel(key.LineId, nextLineInBranch, PartRowType.PipeLines,
                                                            InLinePartIndex, PartInfoViewModel.PartEndType.Inline, false, false);
                            partList.Add(linePartInfo2);
                            
                            if (tmp_line != null)
                            {
                                addBranchToPartList(expandedLineGroup, partList, key, nextLineInBranch, InLinePartIndex, part, loopDepth);
                            }

                            InLinePartIndex++;
                        }
                    }
                    
                }
                if (nextLineInBranch.EndParts != null && nextLineInBranch.EndParts.Count > 0)
                {
                    lastPart = nextLineInBranch.EndParts.ElementAt(0);

                    PartRowType partType = getPartRowType(lastPart);
                    // lastPart is set for any end type, so the walk continues through whatever end
                    // part another group line starts at; reducers pass this test too and become
                    // the provisional end entry, while a pipe line end leaves endPartInfo
                    // unchanged.
                    if (partType != PartRowType.Unknown && partType != PartRowType.PipeLines) //is a part
                    {
                        PartInfoViewModel endPartInfoTemp = new PartInfoViewModel(key.LineId, lastPart, partType, -1, 
                            PartInfoViewModel.PartEndType.End, false, false);
                        endPartInfo = endPartInfoTemp;
                    }
                }


                // Stops once the new end part is the reducer the walk began from.
                if (lastPart?.Id == sLastPartId)
                    break;
            }

        }

        //to fixed infinite loop if connect to self
        private bool checkLoop(PnIdLine hostLine, PnIdLine branchLine)
        {
            // True when any of the host's start parts occurs, by Id, among the branch line's
            // inline parts; the cost grows with the product of the two list sizes.
            foreach (PnIdPart hostStartPart in hostLine.StartParts)
            {
                foreach (PnIdPart branchInlinePart in branchLine.InlineParts)
                {
                    if (branchInlinePart.Id == hostStartPart.Id)
                        return true;
                }
            }


            return false;

        }
        /// <summary>
        /// Resolves a part reference to the group line with the same Id, which is how the code
        /// tells that a start, end or inline reference is itself a line of this group; the first
        /// match wins, null otherwise.
        /// </summary>
        private PnIdLine findLineInLineGroup(PnIdPart part, PnIdLineGroup lineGroup)
        {
            foreach (PnIdLine line in lineGroup.Lines)
            {
                if (line.Id == part.Id)
                {
                    return line;
                }
            }

            return null;

        }
        /// <summary>
        /// Finds the first group line whose first start part (asStartPart true) or first end part
        /// (false) has the same Id as part. If that line has the part at both ends the whole search
        /// stops with false instead of trying later lines. A null part gives false, which the chain
        /// loops use as their exit.
        /// </summary>
        private bool findConnectedLine(PnIdPart part, PnIdLineGroup lineGroup, out PnIdLine connectedLine, bool asStartPart = true)
        {
            connectedLine = null;
            if (part == null)
                return false;

            for (int i = 0; i < lineGroup.Lines.Count; i++)
            {
                PnIdLine testingLine = lineGroup.Lines.ElementAt(i);
                if (testingLine != null)
                {
                    if (asStartPart)
                    {
                        if (testingLine.StartParts != null && testingLine.StartParts.Count > 0)
                        {

                            if (testingLine.StartParts.ElementAt(0)?.Id == part?.Id)
                            {
                                if (testingLine.EndParts != null && testingLine.EndParts.Count > 0)
                                {

                                    if (testingLine.EndParts.ElementAt(0)?.Id == part?.Id)
                                    {//not connected
                                        return false;
                                    }
                                }
                                connectedLine = testingLine;
                                return true;
                            }
                        }
                    }
                    else
                    {
                        if (testingLine.EndParts != null && testingLine.EndParts.Count > 0)
                        {

                            if (testingLine.EndParts.ElementAt(0)?.Id == part?.Id)
                            {
                                if (testingLine.StartParts != null && testingLine.StartParts.Count > 0)
                                {

                                    if (testingLine.StartParts.ElementAt(0)?.Id == part?.Id)
                                    {//not connected
                                        return false;
                                    }
                                }
                                connectedLine = testingLine;
                                return true;
                            }
                        }
                    }
                }
            }

            return false;

        }
        /// <summary>
        /// Builds the inline part list and start and end entries of one line group and caches them
        /// under the completed key, with DrawingId cleared by the cache methods. Entries follow the
        /// run: first line, the part at its end, chained lines, the last line's start part, then
        /// the last line, each line split into numbered segments around its listed parts, with
        /// branches cached separately. A null response still caches an empty list and null start
        /// and end entries.
        /// </summary>
        public void createPartListCache(string region, PnIDKey plkey = null)
        {
            PnIDKey key = this.compositPartListKey(plkey);
            if (key != null)
            {

                ObservableCollection<PartInfoViewModel> partList = new ObservableCollection<PartInfoViewModel>();

                PartInfoViewModel startPartInfo = null;
                PartInfoViewModel endPartInfo = null;


                // GetResponse blocks the caller until the service answers; the as cast yields null
                // for any other response type, which takes the empty-cache path.
                PnIDModeler.Web.GetExpandedPipeLineGroupRequest request = AdWebServices.CreateGetExpandedPipeLineGroupRequest(region, key.ProjectId, key.DrawingId, key.LineId);
                PnIDModeler.Web.GetExpandedPipeLineGroupResponse response = request.GetResponse() as GetExpandedPipeLineGroupResponse;

                if (response != null)
                {
                    PnIdLineGroup expandedLineGroup = response.LineGroup;

                    // ElementAt(0) and the last index require the group to hold at least one line.
                    PnIdLine firstLine = expandedLineGroup.Lines.ElementAt(0);
                    PnIdLine lastLine = expandedLineGroup.Lines.ElementAt(expandedLineGroup.Lines.Count - 1);
                    if (expandedLineGroup.Lines.Count > 1)
                    {
                        this.adjustFirstAndLastLine(expandedLineGroup, out firstLine, out lastLine);

                    }
                    //prepare start part info
                    if (firstLine.StartParts != null && firstLine.StartParts.Count > 0)
                    {
                        // Start and end entries use index -1 and keep whatever row type the part
                        // maps to, pipe lines and Unknown included.
                        startPartInfo = new PartInfoViewModel(key.LineId, firstLine.StartParts.ElementAt(0), this.getPartRowType(firstLine.StartParts.ElementAt(0)),
                            -1, PartInfoViewModel.PartEndType.Start, false, false);

                    }
                    //prepare end part info
                    if (lastLine.EndParts != null && lastLine.EndParts.Count > 0)
                    {
                        endPartInfo = new PartInfoViewModel(key.LineId, lastLine.EndParts.ElementAt(0), this.getPartRowType(lastLine.EndParts.ElementAt(0)),
                            -1, PartInfoViewModel.PartEndType.End, false, false);
                    }


                    PnIdPart lastPart = null;
                    //add a default part to partList
                    if (firstLine != null)
                    {
                        // The first line always opens the list as segment 0.
                        PartInfoViewModel linePartInfo = new PartInfoViewModel(key.LineId, firstLine, PartRowType.PipeLines, 0,
                                 PartInfoViewModel.PartEndType.Inline, false, false);
                        partList.Add(linePartInfo);
                        int InLinePartIndex = 1;
                        foreach (PnIdPart part in firstLine.InlineParts)
                        {
                            PartRowType partType = getPartRowType(part);
                            if (partType != PartRowType.PipeLines) //is a part
                            {

                                PartInfoViewModel inlinePart = new PartInfoViewModel(key.LineId, part, partType, -1,
                                    PartInfoViewModel.PartEndType.Inline, false, false);
                                // Unknown parts are dropped and do not advance the segment number.
                                if (partType != PartRowType.Unknown)
                                {
                                    partList.Add(inlinePart);
                                    PartInfoViewModel linePartInfo2 = new PartInfoViewModel(key.LineId, firstLine, PartRowType.PipeLines,
                                                                    InLinePartIndex, PartInfoViewModel.PartEndType.Inline, false, false);
                                    partList.Add(linePartInfo2);
                                    InLinePartIndex++;
                                }
                            }
                            else //is a line
                            {
                                bool bUnFinished = false;
                                PnIdLine tmp_line = findLineInLineGroup(part, expandedLineGroup);
                                if (tmp_line == null)
                                {
                                    //doesn't know, end part visible is not valid
                                    bUnFinished = true;

                                }
                                else if (isWeldedConnected(firstLine, tmp_line))
                                {
                                    // For lines of the main run only welds are skipped; no
                                    // checkLoop test is applied here.
                                    continue;
                                }
                                PartInfoViewModel branchPart = new PartInfoViewModel(key.LineId, part, partType,-1,
                                    PartInfoViewModel.PartEndType.Inline, true, bUnFinished);
                                partList.Add(branchPart);
                                PartInfoViewModel linePartInfo2 = new PartInfoViewModel(key.LineId, firstLine, PartRowType.PipeLines,
                                                                InLinePartIndex, PartInfoViewModel.PartEndType.Inline, false, false);
                                partList.Add(linePartInfo2);
                                // addBranchToPartList caches the branch under its own key;
                                // partList itself only receives the marker and the segment entry
                                // after it.
                                addBranchToPartList(expandedLineGroup, partList, key, firstLine, InLinePartIndex, part, 0);
                                InLinePartIndex++;

                            }
                        }
                        

                        // The first line's end part is listed inline only when the run has a
                        // distinct last line; lastPart is kept for any type so the chain loop can
                        // pick up the line starting at it.
                        if (expandedLineGroup.Lines.Count > 1 && firstLine != lastLine && firstLine.EndParts != null && firstLine.EndParts.Count > 0)
                        {
                            lastPart = firstLine.EndParts.ElementAt(0);
                            PartRowType partType = getPartRowType(lastPart);
                            if ((partType != PartRowType.Unknown) && partType != PartRowType.PipeLines) //is a part
                            {
                                PartInfoViewModel endPartInfoTemp = new PartInfoViewModel(key.LineId, lastPart, partType,-1,
                                    PartInfoViewModel.PartEndType.Inline, false, false);
                                partList.Add(endPartInfoTemp);
                            }
                        }
                    }
                    //prepare sub group part info
                    for (int i = 0; i < expandedLineGroup.Lines.Count; i++)
                    {
                        // Each remaining group line is considered once in list order; the first
                        // and last lines, lines already listed and branch or bypass lines are
                        // skipped.
                        PnIdLine nextLine = expandedLineGroup.Lines.ElementAt(i);
                        if (nextLine == null || nextLine == lastLine || nextLine == firstLine || this.isPartAddedToPartList(partList, nextLine) || this.isBranchOrByPath(nextLine, expandedLineGroup))
                        {
                            continue;
                        }
                        PnIdLine nextConnectedLine = null;

                        // If some line starts at the previous end part, nextLine is not listed in
                        // this iteration; the while loop below follows that chain instead.
                        // Otherwise nextLine opens a new chain here.
                        if (this.findConnectedLine(lastPart, expandedLineGroup, out nextConnectedLine) == false)
                        {//not found previous lint end part connected line, so start from this line


                            if (nextLine.StartParts != null && nextLine.StartParts.Count > 0)
                            {
                                PartRowType partType = this.getPartRowType(nextLine.StartParts.ElementAt(0));
                                PnIdLine tmp_line = findLineInLineGroup(nextLine.StartParts.ElementAt(0), expandedLineGroup);
                                // A line whose start is an unlisted group line is skipped in this
                                // pass and is listed only if a later chain reaches it; a start
                                // that is not a group line is listed before the line unless it is
                                // a reducer or Unknown.
                                if (tmp_line != null && !isPartAddedToPartList(partList, tmp_line))
                                    continue;
                                if (tmp_line == null && partType != PartRowType.Reducer && partType != PartRowType.Unknown)
                                {

                                    PartInfoViewModel inlinePart = new PartInfoViewModel(key.LineId, nextLine.StartParts.ElementAt(0), partType,-1,
                                            PartInfoViewModel.PartEndType.Inline, false, false);
                                    partList.Add(inlinePart);

                                }
                            }
                            // The new chain's line opens at segment 0 like every other line.
                            PartInfoViewModel linePartInfo = new PartInfoViewModel(key.LineId, nextLine, PartRowType.PipeLines, 0,
                                                     PartInfoViewModel.PartEndType.Inline, false, false);
                            partList.Add(linePartInfo);
                            int InLinePartIndex = 1;
                            foreach (PnIdPart part in nextLine.InlineParts)
                            {
                                PartRowType partType = getPartRowType(part);
                                if (partType != PartRowType.PipeLines) //is a part
                                {
                                    PartInfoViewModel inlinePart = new PartInfoViewModel(key.LineId, part, partType, -1,
                                        PartInfoViewModel.PartEndType.Inline, false, false);

                                    if (partType != PartRowType.Unknown)
                                    {
                                        partList.Add(inlinePart);
                                        PartInfoViewModel linePartInfo2 = new PartInfoViewModel(key.LineId, nextLine, PartRowType.PipeLines,
                                                                        InLinePartIndex, PartInfoViewModel.PartEndType.Inline, false, false);
                                        partList.Add(linePartInfo2);
                                        InLinePartIndex++;
                                    }
                                }
                                else //is a line
                                {
                                    bool bUnFinished = false;
                                    PnIdLine tmp_line = findLineInLineGroup(part, expandedLineGroup);
                                    if (tmp_line == null)
                                    {
                                        //doesn't know, end part visible is not valid
                                        bUnFinished = true;
                                    }
                                    else if (isWeldedConnected(nextLine, tmp_line))
                                    {
                                        continue;
                                    }
                                    PartInfoViewModel branchPart = new PartInfoViewModel(key.LineId, part, partType, -1,
                                            PartInfoViewModel.PartEndType.Inline, true, bUnFinished);
                                    partList.Add(branchPart);
                                    PartInfoViewModel linePartInfo2 = new PartInfoViewModel(key.LineId, nextLine, PartRowType.PipeLines,
                                                                    InLinePartIndex, PartInfoViewModel.PartEndType.Inline, false, false);
                                    partList.Add(linePartInfo2);
                                    addBranchToPartList(expandedLineGroup, partList, key, nextLine, InLinePartIndex, part, 0);
                                    InLinePartIndex++;
                                }
                            }


                            // The end part is listed inline only when it is a known non-pipe type,
                            // but it becomes lastPart in every case so the chain can continue.
                            if (lastLine != null && nextLine != lastLine)
                            {
                                if (nextLine.EndParts != null && nextLine.EndParts.Count > 0)
                                {
                                    lastPart = nextLine.EndParts.ElementAt(0);
                                        PartRowType partType = getPartRowType(lastPart);
                                    if ((partType != PartRowType.Unknown) && partType != PartRowType.PipeLines) //is a part
                                    {
                                        PartInfoViewModel endPartInfoTemp = new PartInfoViewModel(key.LineId, lastPart, partType,-1,
                                        PartInfoViewModel.PartEndType.Inline, false, false);
                                        partList.Add(endPartInfoTemp);
                                    }

                                }
                            }
                        }

                        //connection line after create its sub parts
                        string sLastPartId = lastPart?.Id;
                        // Follows lines that start at the current end part until it reaches the
                        // last line, a line already listed, a line without an end part, or the
                        // chain's starting part again; each step lists the line with its segments
                        // and branches.
                        while (findConnectedLine(lastPart, expandedLineGroup, out nextConnectedLine) == true)
                        {
                            // Stopping at lastLine leaves it for the final block, which lists it
                            // after its start part.
                            if (nextConnectedLine.Id == lastLine.Id || this.isPartAddedToPartList(partList, nextConnectedLine))
                                break;
                            lastPart = null;
                            PartInfoViewModel linePartInfo = new PartInfoViewModel(key.LineId, nextConnectedLine, PartRowType.PipeLines, 0,
                                             PartInfoViewModel.PartEndType.Inline, false, false);

                          

                            partList.Add(linePartInfo);

                            int InLinePartIndex = 1;
                            foreach (PnIdPart part in nextConnectedLine.InlineParts)
                            {
                                PartRowType partType = getPartRowType(part);
                                if (partType != PartRowType.PipeLines) //is a part
                                {
                                    PartInfoViewModel inlinePart = new PartInfoViewModel(key.LineId, part, partType,-1,
                                        PartInfoViewModel.PartEndType.Inline, false, false);
                                    if (partType != PartRowType.Unknown)
                                    { 
                                        partList.Add(inlinePart);
                                        PartInfoViewModel linePartInfo2 = new PartInfoViewModel(key.LineId, nextConnectedLine, PartRowType.PipeLines,
                                                                        InLinePartIndex, PartInfoViewModel.PartEndType.Inline, false, false);
                                        partList.Add(linePartInfo2);
                                        InLinePartIndex++;
                                    }
                                }
                                else //is a line
                                {
                                    bool bUnFinished = false;
                                    PnIdLine tmp_line = findLineInLineGroup(part, expandedLineGroup);
                                    if (tmp_line == null)
                                    {
                                        //doesn't know, end part visible is not valid
                                        bUnFinished = true;
                                    }
                                    else if (isWeldedConnected(nextConnectedLine, tmp_line))
                                    {
                                        continue;
                                    }
                                    PartInfoViewModel branchPart = new PartInfoViewModel(key.LineId, part, partType, -1,
                                            PartInfoViewModel.PartEndType.Inline, true, bUnFinished);
                                    partList.Add(branchPart);
                                    PartInfoViewModel linePartInfo2 = new PartInfoViewModel(key.LineId, nextConnectedLine, PartRowType.PipeLines,
                                                                    InLinePartIndex, PartInfoViewModel.PartEndType.Inline, false, false);
                                    partList.Add(linePartInfo2);
                                    addBranchToPartList(expandedLineGroup, partList, key, nextConnectedLine, InLinePartIndex, part, 0);
                                    InLinePartIndex++;
                                }
                            }

                            

                            if (lastLine != null && nextConnectedLine != lastLine)
                            {
                                if (nextConnectedLine.EndParts != null && nextConnectedLine.EndParts.Count > 0)
                                {
                                    lastPart = nextConnectedLine.EndParts.ElementAt(0);

                                    PartRowType partType = getPartRowType(lastPart);
                                    if (partType != PartRowType.Unknown && partType != PartRowType.PipeLines) //is a part
                                    {
                                        PartInfoViewModel endPartInfoTemp = new PartInfoViewModel(key.LineId, lastPart, partType, -1,
                                        PartInfoViewModel.PartEndType.Inline, false, false);
                                        partList.Add(endPartInfoTemp);

                                    }
                                }
                            }

                            if (lastPart?.Id == sLastPartId)
                                break;
                        }
                        // Resetting lastPart makes the next outer iteration start a fresh chain
                        // instead of reusing this one's end.
                        lastPart = null;
                    }

                    // The last line is listed at the end, preceded by its start part when that
                    // part is not yet listed and has a known type; when firstLine equals lastLine
                    // nothing more is added.
                    if (lastLine != null && lastLine != firstLine)
                    {
                        if (lastLine.StartParts != null && lastLine.StartParts.Count > 0)
                        {
                            if (!isPartAddedToPartList(partList, lastLine.StartParts.ElementAt(0)))
                            {
                                PartRowType partType = this.getPartRowType(lastLine.StartParts.ElementAt(0));
                                if (partType != PartRowType.Unknown)
                                {
                                    PartInfoViewModel inlinePart = new PartInfoViewModel(key.LineId, lastLine.StartParts.ElementAt(0), partType, -1,
                                            PartInfoViewModel.PartEndType.Inline, false, false);
                                    partList.Add(inlinePart);
                                }
                            }
                        }
                        PartInfoViewModel linePartInfo = new PartInfoViewModel(key.LineId, lastLine, PartRowType.PipeLines, 0,
                                                 PartInfoViewModel.PartEndType.Inline, false, false);

                        partList.Add(linePartInfo);
                        int InLinePartIndex = 1;
                        foreach (PnIdPart part in lastLine.InlineParts)
                        {
                            PartRowType partType = getPartRowType(part);
                            if (partType != PartRowType.PipeLines) //is a part
                            {
                                PartInfoViewModel inlinePart = new PartInfoViewModel(key.LineId, part, partType, -1,
                                    PartInfoViewModel.PartEndType.Inline, false, false);

                                if (partType != PartRowType.Unknown)
                                {
                                    partList.Add(inlinePart);
                                    PartInfoViewModel linePartInfo2 = new PartInfoViewModel(key.LineId, lastLine, PartRowType.PipeLines,
                                                                    InLinePartIndex, PartInfoViewModel.PartEndType.Inline, false, false);
                                    partList.Add(linePartInfo2);
                                    InLinePartIndex++;
                                }
                            }
                            else //is a line
                            {
                                bool bUnFinished = false;
                                PnIdLine tmp_line = findLineInLineGroup(part, expandedLineGroup);
                                if (tmp_line == null)
                                {
                                    //doesn't know, end part visible is not valid
                                    bUnFinished = true;
                                }
                                else if (isWeldedConnected(lastLine, tmp_line))
                                {
                                    continue;

                                }
                                PartInfoViewModel branchPart = new PartInfoViewModel(key.LineId, part, partType, -1,
                                        PartInfoViewModel.PartEndType.Inline, true, bUnFinished);
                                partList.Add(branchPart);
                                PartInfoViewModel linePartInfo2 = new PartInfoViewModel(key.LineId, lastLine, PartRowType.PipeLines,
                                                                InLinePartIndex, PartInfoViewModel.PartEndType.Inline, false, false);
                                partList.Add(linePartInfo2);
                                addBranchToPartList(expandedLineGroup, partList, key, lastLine, InLinePartIndex, part, 0);
                                InLinePartIndex++;
                            }
                        }
                    }
                }

                // Caching also happens after a null response, so a failed fetch is stored as an
                // empty list and getInlinePartList then returns that empty list instead of null.
                cacheInlinePartList(partList, key);
                cacheStartPart(startPartInfo, key);
                cacheEndPart(endPartInfo, key);
            }
        }

        /// <summary>
        /// Line lists keep their DrawingId, unlike part lists, so each drawing has its own list;
        /// null means nothing was cached for the completed key.
        /// </summary>
        public ObservableCollection<LineInfoViewModel> getLineInfoList(PnIDKey plkey = null)
        {
            PnIDKey cachekey = this.compositPartListKey(plkey);

            if (cachekey != null && this._LineInfoListCache.ContainsKey(cachekey))
                return this._LineInfoListCache[cachekey];
            return null;
        }

        /// <summary>
        /// Stores a new collection sorted by LineTag, so the cache is independent of the caller's
        /// collection and is always in LineTag order.
        /// </summary>
        public void cacheLineInfoList(ObservableCollection<LineInfoViewModel> lineList, PnIDKey plkey = null)
        {
            PnIDKey cachekey = this.compositPartListKey(plkey);
            if (cachekey != null)
                this._LineInfoListCache[cachekey] = new ObservableCollection<LineInfoViewModel>(lineList.OrderBy(tt => tt.LineTag));
        }

        /// <summary>
        /// Fetches the pipe line groups of the key's drawing with a blocking request, wraps each
        /// row with the key's DrawingId, caches a LineTag-sorted copy and returns the unsorted
        /// list. A null response or null group list returns null and caches nothing, so later reads
        /// still find no entry.
        /// </summary>
        public ObservableCollection<LineInfoViewModel> createLineInfoListCache(string region, PnIDKey plkey = null)
        {
            PnIDKey cachekey = this.compositPartListKey(plkey);
            ObservableCollection<LineInfoViewModel> lineInfoVMs = new ObservableCollection<LineInfoViewModel>();
            PnIDModeler.Web.GetPipeLineGroupsRequest request = AdWebServices.CreateGetPipeLineGroupsRequest(region,
                cachekey.ProjectId, cachekey.DrawingId);
            PnIDModeler.Web.GetPipeLineGroupsResponse response = request.GetResponse() as GetPipeLineGroupsResponse;
            if (response == null)
                return null;

            IEnumerable<Row> lineRowList = response.PipeLineGroups;
            if (lineRowList == null)
                return null;
            foreach (Row row in lineRowList)
            {
                LineInfoViewModel lineVM = new LineInfoViewModel(cachekey.DrawingId, row);
                lineInfoVMs.Add(lineVM);
            }

            cacheLineInfoList(lineInfoVMs, cachekey);
            return lineInfoVMs;
        }

        public ObservableCollection<DrawingInfoViewModel> getDrawingInfoList(PnIDKey plkey = null)
        {
            PnIDKey cachekey = this.compositPartListKey(plkey);

            // Returns null for a key that was never cached; createDrawingInfoListCache stores
            // lists under the completed key it was given.
            if ((cachekey != null) && this._DrawingInfoListCache.ContainsKey(cachekey))
                return this._DrawingInfoListCache[cachekey];
            return null;
        }

        /// <summary>
        /// The cached copy is sorted by DrawingName, which is the order getLineKeyByPartInfo scans
        /// drawings in.
        /// </summary>
        public void cacheDrawingInfoList(ObservableCollection<DrawingInfoViewModel> drawingList, PnIDKey plkey = null)
        {
            PnIDKey cachekey = this.compositPartListKey(plkey);
            if (cachekey != null)
                this._DrawingInfoListCache[cachekey] = new ObservableCollection<DrawingInfoViewModel>(drawingList.OrderBy(tt => tt.DrawingName));
        }


        /// <summary>
        /// Fetches the drawing list only when the completed key belongs to the selected project,
        /// using that project's Id and ProjectInfo.Namespace. A project mismatch or null response
        /// returns an empty collection and leaves the cache untouched; a null row list caches an
        /// empty list.
        /// </summary>
        public ObservableCollection<DrawingInfoViewModel> createDrawingInfoListCache(string region, PnIDKey plkey = null)
        {
            ObservableCollection<DrawingInfoViewModel> drawingInfoVMs = new ObservableCollection<DrawingInfoViewModel>();

            PnIDKey cachekey = this.compositPartListKey(plkey);
            if ((cachekey != null) &&
                this.SelectedProject != null && cachekey.ProjectId == this.SelectedProject.Id)
            {

                PnIDModeler.Web.GetDrawingsListRequest request = AdWebServices.CreateGetDrawingsListRequest(region, this.SelectedProject.Id, this.SelectedProject.ProjectInfo.Namespace);
                PnIDModeler.Web.GetDrawingsListResponse response = request.GetResponse() as GetDrawingsListResponse;
                if (response == null)
                    return drawingInfoVMs;
                IEnumerable<Row> drawingRowList = response.DrawingsList;
                if (drawingRowList != null)
                {
                    foreach (Row row in drawingRowList)
                    {
                        DrawingInfoViewModel drawingVM = new DrawingInfoViewModel(row);
                        drawingInfoVMs.Add(drawingVM);
                    }
                }

                cacheDrawingInfoList(drawingInfoVMs, cachekey);
            }
            return drawingInfoVMs;
        }

        /// <summary>
        /// Returns the project standard text, caching successful reads per key. The text comes from
        /// the first PnPProject row's Project_Standard property, cut at the first underscore and
        /// stripped of leading 'e' characters. Example: eAbc_1 becomes eAbc, then Abc; ee1 would
        /// become 1. No project, a null response and any exception all return PIP, and none of
        /// these is cached, so each such call tries the request again.
        /// </summary>
        public string getProjectStandard(string region, PnIDKey pnidkey = null)
        {
            if (pnidkey == null && this.SelectedProject != null)
                pnidkey = PnIDKey.NewProjectIdKey(this.SelectedProject.Id);

            if (pnidkey == null || pnidkey.ProjectId == null)
                return "PIP";

            if (this._ProjectStandard.ContainsKey(pnidkey))
                return this._ProjectStandard[pnidkey];

            try
            {
                // Any exception while requesting or reading the row, including while indexing the
                // first row or its property, lands in the catch below.
                PnIDModeler.Web.GetTableRowsRequest request = new GetTableRowsRequest(region, pnidkey.ProjectId, "PnPProject");
                PnIDModeler.Web.GetTableRowsResponse response = request.GetResponse() as GetTableRowsResponse;
                if (response == null)
                    return "PIP";

                string projectStandard = response.TableRowsList[0].Properties["Project_Standard"].ToString();

                int nIndex = projectStandard.IndexOf('_');
                if (nIndex != -1)
                {
                    projectStandard = projectStandard.Substring(0, nIndex);
                }
                projectStandard = projectStandard.TrimStart('e');
                this._ProjectStandard[pnidkey] = projectStandard;
                return projectStandard;
            }
            catch (Exception)
            {
                return "PIP";
            }
        }
        /// <summary>
        /// Flattens every cached inline list, start entry and end entry whose key has the given
        /// ProjectId, skipping nulls; projectKey is used as given, without completion. Nothing is
        /// deduplicated, so a part cached in several places appears once per place, in dictionary
        /// enumeration order.
        /// </summary>
        public ObservableCollection<PartInfoViewModel> getAllPartsByProject(PnIDKey projectKey)
        {
            ObservableCollection<PartInfoViewModel> partInfoList = new ObservableCollection<PartInfoViewModel>();
            if (projectKey != null)
            {
                foreach (KeyValuePair<PnIDKey, ObservableCollection<PartInfoViewModel>> pair1 in this._inlinePartListCache)
                {
                    if (pair1.Key.ProjectId == projectKey.ProjectId)
                    {
                        foreach (PartInfoViewModel partInfoVM in pair1.Value)
                        {
                            if (partInfoVM != null)
                                partInfoList.Add(partInfoVM);
                        }
                    }
                }
                foreach (KeyValuePair<PnIDKey, PartInfoViewModel> pair2 in this._startPartListCache)
                {
                    if (pair2.Key.ProjectId == projectKey.ProjectId)
                    {
                        if (pair2.Value != null)
                            partInfoList.Add(pair2.Value);
                    }
                }
                foreach (KeyValuePair<PnIDKey, PartInfoViewModel> pair3 in this._endPartListCache)
                {
                    if (pair3.Key.ProjectId == projectKey.ProjectId)
                    {
                        if (pair3.Value != null)
                            partInfoList.Add(pair3.Value);
                    }
                }
            }
            return partInfoList;
        }

        /// <summary>
        /// A key without DrawingId accepts every line; otherwise the line must appear in that
        /// drawing's cached line list, so an uncached drawing accepts no lines.
        /// </summary>
        private bool isLineOnDrawing(PnIDKey drawingKey, string lineId)
        {
            if (drawingKey.DrawingId == null)
                return true;
            ObservableCollection<LineInfoViewModel> lineInfoList = this.getLineInfoList(new PnIDKey(drawingKey.ProjectId, drawingKey.DrawingId));
            return lineInfoList != null && lineInfoList.Any(li => li.LineId == lineId);
        }

        /// <summary>
        /// Like getAllPartsByProject, but keeps only entries whose cache key line lies on the
        /// completed key's drawing. SelectedDrawing supplies the drawing only when the given key
        /// has no ProjectId; a key with a ProjectId but no DrawingId returns the whole project.
        /// </summary>
        public ObservableCollection<PartInfoViewModel> getAllPartsByDrawing(PnIDKey key)
        {
            ObservableCollection<PartInfoViewModel> partInfoList = new ObservableCollection<PartInfoViewModel>();
            PnIDKey cachekey = this.compositPartListKey(key);
            if (cachekey != null)
            {
                foreach (KeyValuePair<PnIDKey, ObservableCollection<PartInfoViewModel>> pair1 in this._inlinePartListCache)
                {
                    if (pair1.Key.ProjectId == cachekey.ProjectId && isLineOnDrawing(cachekey, pair1.Key.LineId))
                    {
                        foreach (PartInfoViewModel partInfoVM in pair1.Value)
                        {
                            if (partInfoVM != null)
                                partInfoList.Add(partInfoVM);
                        }
                    }
                }
                foreach (KeyValuePair<PnIDKey, PartInfoViewModel> pair2 in this._startPartListCache)
                {
                    if (pair2.Key.ProjectId == cachekey.ProjectId && isLineOnDrawing(cachekey, pair2.Key.LineId))
                    {
                        if (pair2.Value != null)
                            partInfoList.Add(pair2.Value);
                    }
                }
                foreach (KeyValuePair<PnIDKey, PartInfoViewModel> pair3 in this._endPartListCache)
                {
                    if (pair3.Key.ProjectId == cachekey.ProjectId && isLineOnDrawing(cachekey, pair3.Key.LineId))
                    {
                        if (pair3.Value != null)
                            partInfoList.Add(pair3.Value);
                    }
                }
            }
            return partInfoList;
        }

        /// <summary>
        /// Collects entries whose cache key has the completed key's project and LineId, which
        /// includes branch lists because their keys reuse the host group's LineId. bOnlyInLine
        /// limits the result to inline lists, leaving out start and end entries.
        /// </summary>
        public ObservableCollection<PartInfoViewModel> getAllPartsByLineGroup(PnIDKey key, bool bOnlyInLine = false)
        {
            ObservableCollection<PartInfoViewModel> partInfoList = new ObservableCollection<PartInfoViewModel>();
            PnIDKey cachekey = this.compositPartListKey(key);
            if (cachekey != null)
            {
                foreach (KeyValuePair<PnIDKey, ObservableCollection<PartInfoViewModel>> pair1 in this._inlinePartListCache)
                {
                    if (pair1.Key.ProjectId == cachekey.ProjectId && pair1.Key.LineId == cachekey.LineId)
                    {
                        foreach (PartInfoViewModel partInfoVM in pair1.Value)
                        {
                            if (partInfoVM != null)
                                partInfoList.Add(partInfoVM);
                        }
                    }
                }
                if (bOnlyInLine == false)
                {
                    foreach (KeyValuePair<PnIDKey, PartInfoViewModel> pair2 in this._startPartListCache)
                    {
                        if (pair2.Key.ProjectId == cachekey.ProjectId && pair2.Key.LineId == cachekey.LineId)
                        {
                            if (pair2.Value != null)
                                partInfoList.Add(pair2.Value);
                        }
                    }
                    foreach (KeyValuePair<PnIDKey, PartInfoViewModel> pair3 in this._endPartListCache)
                    {
                        if (pair3.Key.ProjectId == cachekey.ProjectId && pair3.Key.LineId == cachekey.LineId)
                        {
                            if (pair3.Value != null)
                                partInfoList.Add(pair3.Value);
                        }
                    }
                }
            }
            return partInfoList;
        }

        /// <summary>
        /// Returns the table for className followed by its base tables, nearest first, stopping
        /// when a base name matches no table. Example: a class table whose BaseTable is Reducers,
        /// with a Reducers table that has no base, gives [class table, Reducers table].
        /// </summary>
        public List<Table> GetTablesToBase(string className)
        {
            List<Table> tableList = new List<Table>();
            Table table = this.GetTable(className);


            while (table != null)
            {
                tableList.Add(table);
                table = this.GetTable(table.BaseTable);
            }
            return tableList;
        }

        /// <summary>
        /// Case-insensitive match against the selected project's table Ids, scanned in list order;
        /// null when there is no project, no table list or no match.
        /// </summary>
        public Table GetTable(string className)
        {

            List<Table> tableList = GetTablesList();
            if (tableList == null)
                return null;
            foreach (Table table in tableList)
            {
                if (string.Compare(table.Id, className, true) == 0)
                {
                    return table;
                }

            }


            return null;

        }

        /// <summary>
        /// Ids of every cached start and end entry of the project whose row type is not a pipe
        /// line; the HashSet keeps each Id once. Null for a null key or an empty ProjectId.
        /// </summary>
        public HashSet<string> getAllNonPipeStartAndEndPartsByProject(PnIDKey pnIDKey)
        {
            if (pnIDKey == null || string.IsNullOrEmpty(pnIDKey.ProjectId))
                return null;
            HashSet<string> existingPartsId = new HashSet<string>();

            if (pnIDKey != null)
            {
                foreach (KeyValuePair<PnIDKey, PartInfoViewModel> pair2 in this._startPartListCache)
                {
                    if (pair2.Key.ProjectId == pnIDKey.ProjectId)
                    {
                        if (pair2.Value != null && pair2.Value.RowType != PartRowType.PipeLines
                            && pair2.Value.PartRow != null
                            && !existingPartsId.Contains(pair2.Value.PartRow.Id))
                            existingPartsId.Add(pair2.Value.PartRow.Id);
                    }
                }
                foreach (KeyValuePair<PnIDKey, PartInfoViewModel> pair3 in this._endPartListCache)
                {
                    if (pair3.Key.ProjectId == pnIDKey.ProjectId)
                    {
                        if (pair3.Value != null && pair3.Value.RowType != PartRowType.PipeLines
                            && pair3.Value.PartRow != null
                            && !existingPartsId.Contains(pair3.Value.PartRow.Id))
                            existingPartsId.Add(pair3.Value.PartRow.Id);
                    }
                }
            }
            return existingPartsId;
        }

        /// <summary>
        /// Table definitions are fetched once per project Id through the selected project's Region
        /// and reused until clearCaches. A null response is not stored, so the method returns null
        /// and the next call tries again; a stored null list is fetched again as well.
        /// </summary>
        public List<Table> GetTablesList()
        {
            if (this.SelectedProject == null)
                return null;

            if (!_ProjectTableList.ContainsKey(this.SelectedProject.Id) || _ProjectTableList[this.SelectedProject.Id] == null)
            {
                PnIDModeler.Web.GetTablesListRequest request = AdWebServices.CreateGetTablesListRequest(this.SelectedProject.Region, this.SelectedProject.Id);
                PnIDModeler.Web.GetTablesListResponse response = request.GetResponse() as GetTablesListResponse;

                if (response != null)
                {

                    _ProjectTableList[this.SelectedProject.Id] = response.TablesList;
                }
            }
            return _ProjectTableList.ContainsKey(this.SelectedProject.Id) ? _ProjectTableList[this.SelectedProject.Id] : null;
        }

        /// <summary>
        /// Returns an empty string rather than null when no table matches.
        /// </summary>
        public string GetDisplayNameByTableId(string tableId)
        {
            Table table = this.GetTable(tableId);
            if (table != null)
                return table.DisplayName;
            return string.Empty;
        }

    }
}
