/*
 * Supplies helpers for a steel-connection UI in Revit: a five-value tuple list, WPF helpers for
 * lists, message boxes, window handles and embedded images, and structural helpers that turn a
 * connection into node data for code checks. GetNodesData is the main path. It calls
 * GetHubConnector to find the nearest qualifying hub and the analytical members at it. For each
 * member it then asks an analyser object for results through GetResultsAccess. That analyser comes
 * from LoadStructuralAnalysisLib and is reached only by reflection.
 * RangesOfApplicabilityDataAnalitycs counts property usage in a range table in CollectData and
 * reports it in SendData, so CollectData must run first for counts to be sent.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Autodesk.SteelConnectionsUI {
    /// <summary>
    /// Ordered, append-only collection of five-value tuples, read back by position; there is no
    /// removal or lookup by value.
    /// </summary>
    public class Groups<T1, T2, T3, T4, T5>
    {
        private List<Tuple<T1, T2, T3, T4, T5>> m_Items;

        public Groups() {
            m_Items = new List<Tuple<T1, T2, T3, T4, T5>>();
        }
        public void AddItem(T1 item1, T2 item2, T3 item3, T4 item4, T5 item5)
        {
            m_Items.Add(Tuple.Create(item1, item2, item3, item4, item5));
        }
        public int Count
        {
            get { return m_Items.Count; }
        }
        /// <summary>
        /// Indexes straight into the list, so an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Tuple<T1, T2, T3, T4, T5> this[int index]
        {
            get { return m_Items[index]; }
        }
    }

    public static partial class Utils
    {
        /// <summary>
        /// Only a ListView is handled; any other element is ignored, as is a ListView with no
        /// selection. It scans every selected item for its smallest and largest index in Items,
        /// then scrolls to the highest one when last is true, else the lowest. Example: selected
        /// indices 4, 1 and 7 give first=1 and last1=7, so the default call scrolls item 7 into
        /// view.
        /// </summary>
        public static void FocusSelectedElementOfList(System.Windows.FrameworkElement feListType, bool last = true)
        {
            if (feListType is System.Windows.Controls.ListView)
            {
                System.Windows.Controls.ListView lv = feListType as System.Windows.Controls.ListView;
                if(lv.SelectedItems.Count > 0)
                {
                    // The start values lie outside every valid index, so the first selected item
                    // replaces both of them.
                    int first = lv.Items.Count;
                    int last1 = -1;
                    foreach (var item in lv.SelectedItems)
                    {
                        int index = lv.Items.IndexOf(item);
                        if (first > index)
                            first = index;
                        if (last1 < index)
                            last1 = index;
                    }
                    object item2focus = last ? lv.Items[last1] : lv.Items[first];
                    lv.ScrollIntoView(item2focus);
                }
            }
        }

        public static void ShowWarningMessage(string message, string caption)
        {
            System.Windows.MessageBox.Show(message, caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        }

        /// <summary>
        /// Returns IntPtr.Zero when no Window is found above the given object; otherwise it returns
        /// the Win32 handle of that window, which is also zero if the window has no native source
        /// yet.
        /// </summary>
        public static IntPtr GetParentWindowHandle(System.Windows.DependencyObject win)
        {
            IntPtr handle = System.IntPtr.Zero;
            System.Windows.Window wind = GetParent<System.Windows.Window>(win);
            if (wind != null)
            {
                System.Windows.Interop.WindowInteropHelper wih = new System.Windows.Interop.WindowInteropHelper(wind);
                handle = wih.Handle;
            }
            return handle;
        }

        /// <summary>
        /// Loads an embedded resource named "Autodesk.SteelConnectionsUI.Resources." plus the given
        /// name. A name ending in ".png" (case-sensitive) is decoded with System.Drawing, has the
        /// colour (192,192,192) made transparent, is re-encoded to PNG in memory and is then
        /// loaded. Any other name hands the resource stream to the BitmapImage directly. Every
        /// exception is swallowed, so a missing resource yields a BitmapImage that may be
        /// uninitialised rather than an error.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage GetImageFromAppResources(string image)
        {
            System.Windows.Media.Imaging.BitmapImage imageToReturn = new System.Windows.Media.Imaging.BitmapImage();
            try
            {
                if (image.EndsWith(".png"))
                {
                    System.Drawing.Bitmap bm = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Autodesk.SteelConnectionsUI.Resources." + image));
                    bm.MakeTransparent(System.Drawing.Color.FromArgb(192, 192, 192));
                    MemoryStream ms = new MemoryStream();
                    bm.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    imageToReturn.BeginInit();
                    // Save leaves the stream at its end; without rewinding, the BitmapImage would
                    // read no data.
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    // OnLoad decodes the whole stream during EndInit, which is what allows the
                    // streams to be disposed right afterwards.
                    imageToReturn.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    imageToReturn.StreamSource = ms;
                    // Decodes at the bitmap's own pixel size, so the WPF image keeps the source
                    // dimensions.
                    imageToReturn.DecodePixelHeight = bm.Height;
                    imageToReturn.DecodePixelWidth = bm.Width;
                    imageToReturn.EndInit();
                    imageToReturn.StreamSource.Dispose();
                    bm.Dispose();
                    bm = null;
                    ms.Dispose();
                    ms = null;
                }
                else
                {
                    imageToReturn.BeginInit();
                    imageToReturn.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Autodesk.SteelConnectionsUI.Resources." + image);
                    imageToReturn.EndInit();
                }
            }
            catch (System.Exception ) 
            {}
            return imageToReturn;
        }

        /// <summary>
        /// Checks every Hub in the document that has an origin. A hub qualifies when one of its
        /// connectors links to an analytical member whose physical element is among the
        /// connection's connected elements. Every such member id is added to memberIds, including
        /// members from hubs that are not the nearest. connectionHubId becomes the qualifying hub
        /// closest to the connection origin. On null inputs, or when no hub qualifies,
        /// connectionHubId is left unchanged, so callers preset it to InvalidElementId. memberIds
        /// must be non-null.
        /// </summary>
        public static void GetHubConnector(StructuralConnectionHandler connection, ref ElementId connectionHubId, ref HashSet<ElementId> memberIds)
        {
            if (connection == null)
                return;

            Document doc = connection.Document;
            if (doc == null)
                return;

            AnalyticalToPhysicalAssociationManager analyticalToPhysicalAssociationManager = AnalyticalToPhysicalAssociationManager.GetAnalyticalToPhysicalAssociationManager(doc);
            if (analyticalToPhysicalAssociationManager == null)
                return;

            FilteredElementCollector hubCollector = new FilteredElementCollector(doc);
            IList<Element> hubs = hubCollector.OfClass(typeof(Autodesk.Revit.DB.Structure.Hub)).ToElements();
            // Starting at MaxValue lets the first qualifying hub always win. Because the
            // comparison is strict, ties keep the earlier hub. Example: hub A at 2 ft then hub B
            // at 0.5 ft selects B.
            double distance = double.MaxValue;
            XYZ connectionOrigin = connection.GetOrigin();
            foreach (Autodesk.Revit.DB.Structure.Hub hub in hubs)
            {
                if (hub.HasOrigin())
                {
                    XYZ hubOrigin = hub.GetOrigin();
                    double dist = connectionOrigin.DistanceTo(hubOrigin);
                    bool isBoundary = false;
                    ConnectorManager hubConnMgr = hub.GetHubConnectorManager();
                    foreach (Connector connector in hubConnMgr.Connectors)
                    {
                        // AllRefs yields the connectors on other elements joined to this hub
                        // connector, and their owners are the candidate members.
                        foreach (Connector master in connector.AllRefs)
                        {
                            Element element = doc.GetElement(master.Owner.Id);
                            if (element != null && element is AnalyticalMember)
                            {
                                AnalyticalMember analyticalMember = element as AnalyticalMember;
                                ElementId analyticalMemberId = analyticalMember.Id;
                                // Maps the analytical member to its physical element. Only that
                                // physical id is compared with the connection's elements.
                                ElementId objectId = analyticalToPhysicalAssociationManager.GetAssociatedElementId(analyticalMemberId);
                                if (connection.GetConnectedElementIds().Contains(objectId))
                                {
                                    isBoundary = true;
                                    memberIds.Add(analyticalMemberId);
                                }
                            }
                        }
                    }
                    if (isBoundary && dist < distance)
                    {
                        distance = dist;
                        connectionHubId = hub.Id;
                    }
                }
            }
        }

        /// <summary>
        /// Looks for RvtSteelConnectionsAnalysis.dll beside the executing assembly, loads it, and
        /// creates its StructuralAnalysisResults type by assembly full name. It returns null when
        /// the file is absent or any step throws, and callers treat null as "no analysis results".
        /// </summary>
        public static object LoadStructuralAnalysisLib()
        {
            object loadedAnalyser = null;
            try
            {
                var assemblyPath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "RvtSteelConnectionsAnalysis.dll");
                if (File.Exists(assemblyPath))
                {
                    var asm = System.Reflection.Assembly.LoadFile(assemblyPath);
                    var typeToCall = asm.FullName;
                    var objHandle = Activator.CreateInstance(typeToCall, "RvtSteelConnectionsAnalysis.StructuralAnalysisResults");
                    if (objHandle != null)
                        loadedAnalyser = objHandle.Unwrap();
                }
            }
            catch (Exception)
            { }
            return loadedAnalyser;
        }
        /// <summary>
        /// Calls the analyser's public BuildResultsAccess(Document) by reflection and returns its
        /// bool. The result is false for null arguments or any failure, including a missing method,
        /// where Invoke on the null MethodInfo throws and is caught.
        /// </summary>
        public static bool BuildResultsAccess(object analyser, Document doc)
        {
            bool outp = false;
            if (analyser != null && doc != null)
            {
                try
                {
                    var method = analyser.GetType().GetMethod("BuildResultsAccess");
                    outp = (bool)method.Invoke(analyser, new object[] { doc });
                }
                catch (Exception)
                {}
            }
            return outp;
        }

        /// <summary>
        /// Calls GetResultsAccessFromAnalyticalModel(doc, member, out …) by reflection. The result
        /// is an empty dictionary for null arguments, a missing method or any exception.
        /// </summary>
        public static Dictionary<ElementId, List<object[]>> GetResultsAccess(object analyser, Document doc, AnalyticalMember member)
        {
            Dictionary<ElementId, List<object[]>> resultAccess = new Dictionary<ElementId, List<object[]>>();
            if (analyser == null || doc == null || member == null)
                return resultAccess;

            try
            {
                var method = analyser.GetType().GetMethod("GetResultsAccessFromAnalyticalModel");
                if (method != null)
                {
                    // The third slot is a null placeholder for the out parameter; Invoke writes
                    // the out value back into this same array.
                    var results = new Object[] { doc, member, null };
                    method.Invoke(analyser, results);
                    if (results != null && results.Length > 2 && results[2] != null)
                        resultAccess = results[2] as Dictionary<ElementId, List<object[]>>;
                }
            }
            catch (Exception)
            {}
            return resultAccess;
        }

        /// <summary>
        /// Builds at most one NodeData, centred on the connection's hub. The list comes back empty
        /// when there is no hub, the hub has no origin, or no member contributes results. For each
        /// hub member with a curve, it records which curve end touches the node and the driving
        /// physical element. It then stores the analyser's results and, if the member carries
        /// forces at that end, one extra row read from its force parameters.
        /// </summary>
        internal static System.Collections.Generic.List<Autodesk.SteelConnectionsDB.NodeData> GetNodesData(object analyser, StructuralConnectionHandler connection)
        {
            System.Collections.Generic.List<Autodesk.SteelConnectionsDB.NodeData> nodeDatas = new System.Collections.Generic.List<Autodesk.SteelConnectionsDB.NodeData>();
            if (connection == null)
                return nodeDatas;

            Document doc = connection.Document;
            if (doc == null)
                return nodeDatas;

            AnalyticalToPhysicalAssociationManager analyticalToPhysicalAssociationManager = AnalyticalToPhysicalAssociationManager.GetAnalyticalToPhysicalAssociationManager(doc);
            if (analyticalToPhysicalAssociationManager == null)
                return nodeDatas;

            // This text becomes the label prefix of every force row built below.
            string nameConnectedUPS = Autodesk.SteelConnectionsDB.HelperMethods.ReadUPS_PRP(197051);
            ElementId connectionHubId = ElementId.InvalidElementId;
            HashSet<ElementId> connectedMemberIds = new HashSet<ElementId>();
            Utils.GetHubConnector(connection, ref connectionHubId, ref connectedMemberIds);
            //Find connection hub
            if (connectionHubId == ElementId.InvalidElementId)
                return nodeDatas;

            Autodesk.Revit.DB.Structure.Hub SteelHub = doc.GetElement(connectionHubId) as Autodesk.Revit.DB.Structure.Hub;
         
            
            if (SteelHub == null)
                return nodeDatas;

            // do not calculate nodes if connection hub has no origin
            if (!SteelHub.HasOrigin())
                return nodeDatas;
            // End tests below measure from the hub origin, not the connection origin, and the node
            // origin is stored in millimetres.
            XYZ connectionOrigin = SteelHub.GetOrigin();

            Autodesk.SteelConnectionsDB.NodeData nodeData = new Autodesk.SteelConnectionsDB.NodeData();
            nodeData.Origin = Autodesk.SteelConnections.ASRvtGeomConversions.GeometryConversion.ToPoint(Autodesk.SteelConnections.ASRvtGeomConversions.GeometryConversion.ScaleToMM(connectionOrigin));
            // Numbers force rows 1, 2, … across all members that have forces, giving labels such
            // as prefix + " 1" and prefix + " 2".
            int mIndex = 1;
            foreach (ElementId connectedMemberId in connectedMemberIds)
            {
                // Stays InvalidElementId when the analytical member has no associated physical
                // element, and is then used as-is as the results key.
                ElementId driverId = ElementId.InvalidElementId;
                AnalyticalMember analyticalMember = null;
                analyticalMember= SteelHub.Document.GetElement(connectedMemberId) as AnalyticalMember;                
                if (analyticalMember != null)
                {
                    Curve analyticalCurve = analyticalMember.GetCurve();
                    if (analyticalCurve != null)
                    {
                        ElementId physicalMemberId = analyticalToPhysicalAssociationManager.GetAssociatedElementId(connectedMemberId);
                        if (physicalMemberId != ElementId.InvalidElementId)
                            driverId = physicalMemberId;

                        XYZ endPoint1 = analyticalCurve.GetEndPoint(0);
                        XYZ endPoint2 = analyticalCurve.GetEndPoint(1);
                        // True when curve end 0 is nearer the node. Example: end 0 at 0.1 ft and
                        // end 1 at 10 ft give true; equal distances give false.
                        var fw = endPoint1.DistanceTo(connectionOrigin) < endPoint2.DistanceTo(connectionOrigin);
                        nodeData.NodeEnd.Add(fw);
                        nodeData.Drivers.Add(driverId);

                        var analyticsForces = GetResultsAccess(analyser, doc, analyticalMember);
                        // Only the first entry of the analyser's dictionary is used, and its
                        // values are filed under driverId rather than under the entry's own key.
                        var validFirst = analyticsForces.FirstOrDefault();
                        // An empty dictionary makes FirstOrDefault return a default pair with a
                        // null key, which this check rejects.
                        if (validFirst.Key != null && validFirst.Value != null && validFirst.Value.Count > 0)
                            nodeData.Results.Add(driverId, validFirst.Value);

                        if (analyticalMember!=null && Autodesk.SteelConnectionsDB.ExtensionMethods.HasStructuralMemberForces(analyticalMember, fw))
                        {
                            // Row layout: slot 0 holds the label, slots 1..N hold the force values
                            // (N = StructuralMemberForces.Count) prefilled with 0.0, and slot N+1
                            // holds InvalidElementId. Example: N=6 gives an 8-element row.
                            List<object> valuesl = new List<object>();                    
                            valuesl.Add(nameConnectedUPS + " " + mIndex++);
                            valuesl.AddRange(System.Linq.Enumerable.ToList(System.Linq.Enumerable.OfType<object>(System.Collections.ArrayList.Repeat(0.0, Autodesk.SteelConnectionsDB.CodeCheckUtils.StructuralMemberForces.Count))));
                            valuesl.Add(ElementId.InvalidElementId);
                            // j advances only when a parameter exists, so the found values fill
                            // the leading force slots in dictionary order and the remaining slots
                            // stay 0.0.
                            int j = 1;
                            Parameter par = null;
                            foreach (KeyValuePair<BuiltInParameter, ForgeTypeId> param in Autodesk.SteelConnectionsDB.CodeCheckUtils.StructuralMemberForces)
                            {
                                par = analyticalMember.get_Parameter(param.Key);
                                if (par != null)
                                {
                                    // Converts from Revit internal units into the unit named by
                                    // the dictionary's ForgeTypeId.
                                    valuesl[j++] = Autodesk.Revit.DB.UnitUtils.ConvertFromInternalUnits(par.AsDouble(), param.Value);
                                }
                            }
                            // Appends to the driver's list when analyser results were already
                            // stored under it; otherwise it starts a new list.
                            if (nodeData.Results.ContainsKey(driverId))
                                nodeData.Results[driverId].Add(valuesl.ToArray());
                            else
                                nodeData.Results.Add(driverId, new List<object[]>() { valuesl.ToArray() });
                        }
                    }
                }
            }

            if (nodeData.Results.Count > 0)
                nodeDatas.Add(nodeData);

            return nodeDatas;
        }
    
        /// <summary>
        /// Merges the WeldType and CombiWelding tables into one Key-to-RunName map. Dictionary.Add
        /// throws on a key repeated within or across the two tables, and nothing here catches it.
        /// </summary>
        public static System.Collections.Generic.Dictionary<int, string> ReadWeldTypes() 
        {
            System.Collections.Generic.Dictionary<int, string> weldTypes = new System.Collections.Generic.Dictionary<int, string>();
            DataTable dt = Autodesk.AdvanceSteel.DotNetRoots.DatabaseAccess.AstorBase.Instance.ReadTable("WeldType", "SELECT [Key],[RunName] FROM [WeldType] ");
            foreach (DataRow dr in dt.Rows)
            {
                weldTypes.Add(Convert.ToInt32(dr["Key"]), Convert.ToString(dr["RunName"]));
            }
            dt = Autodesk.AdvanceSteel.DotNetRoots.DatabaseAccess.AstorBase.Instance.ReadTable("CombiWelding", "SELECT [Key],[RunName] FROM [CombiWelding] ");
            foreach (DataRow dr in dt.Rows)
            {
                weldTypes.Add(Convert.ToInt32(dr["Key"]), Convert.ToString(dr["RunName"]));
            }
            return weldTypes;
        }

    }
}

namespace Autodesk.SteelConnectionsUI.Sources
{
    /// <summary>
    /// Counts how often each applicability property appears across all conditions of a range table.
    /// It then sends those counts, with the connection family and type names, as one analytics
    /// event.
    /// </summary>
    internal class RangesOfApplicabilityDataAnalitycs
    {
        public RangesOfApplicabilityDataAnalitycs(string connFamilyName, string connTypeName)
        {
            _connectionFamilyName = connFamilyName;
            _connectionTypeName = connTypeName;
        }

        /// <summary>
        /// Clears earlier counts first, so each call reflects only the given table. A null table or
        /// null Rows leaves the counts empty.
        /// </summary>
        public void CollectData(Autodesk.AdvanceSteel.ApplicabilityRanges.RuleApplicabilityRangeTable table)
        {
            _usedParametersStats.Clear();

            var allRows = table?.Rows;
            if (allRows == null)
                return;

            foreach (Autodesk.AdvanceSteel.ApplicabilityRanges.RuleApplicabilityRangeRow row in allRows)
            {
                foreach (Autodesk.AdvanceSteel.ApplicabilityRanges.RuleApplicabilityCondition condition in row.Ranges)
                {
                    var propId = condition.PropertyId;
                    var propName = Autodesk.AdvanceSteel.ApplicabilityRanges
                        .RuleApplicabilityPropertyId.GetName(propId);

                    AddOrUpdateParam(propName);
                }
            }
        }

        /// <summary>
        /// Null or empty names are skipped. Example: conditions on properties P, Q and P give P=2
        /// and Q=1.
        /// </summary>
        private void AddOrUpdateParam(string propName)
        {
            if (string.IsNullOrEmpty(propName))
                return;

            if (_usedParametersStats.ContainsKey(propName))
                _usedParametersStats[propName]++;
            else
                _usedParametersStats.Add(propName, 1);
        }

        /// <summary>
        /// Each count is sent under "Num_" plus the property name, with the count as a string. The
        /// prefix keeps these keys apart from the two fixed name keys, so Add does not collide with
        /// them.
        /// </summary>
        public void SendData()
        {
            // pass additional parameters
            var properties = new System.Collections.Generic.Dictionary<string, string>();
            properties.Add(RangesParametersConnectionFamilyName, _connectionFamilyName);
            properties.Add(RangesParametersConnectionTypeName, _connectionTypeName);

            // adding names of used parameters
            foreach (var entry in _usedParametersStats) 
            {
                string key = "Num_" + entry.Key;
                properties.Add(key, entry.Value.ToString());
            }

            Autodesk.SteelConnectionsDB.SteelADPAnalytics.Instance.CollectData(RangesParametersWaypointName, properties, true);
        }

        private string _connectionFamilyName;
        private string _connectionTypeName;

        /// <summary>
        /// Property name to number of conditions using it. It is filled by CollectData and read by
        /// SendData.
        /// </summary>
        private Dictionary<string, int> _usedParametersStats = new Dictionary<string, int>();

        // names of the parameters to send to ADP; used in sending analytics
        private static string RangesParametersWaypointName = "RangesOfApplicabilityUsedParameters";
        private static string RangesParametersConnectionFamilyName = "ConnectionFamilyName";
        private static string RangesParametersConnectionTypeName = "ConnectionTypeName";
    }
}
