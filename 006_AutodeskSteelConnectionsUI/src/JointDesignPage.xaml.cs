/*
 * A WPF page showing the design side of one steel connection: the chosen design module, the
 * detailed-torsor option, the code-check status and the short report text. The constructor loads
 * node data, fills the controls from the joint found through the connection's external handle, and
 * hosts the native simple-torsor page. Clicks and module changes never edit the joint directly;
 * they build change-info objects and pass them to the parent dialog's handler through MakeRequest.
 * The public UpdateUIAfter methods then refresh the controls. _isDuringInitDialog mutes every
 * handler while the constructor runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.DotNetRoots.Units;
using Autodesk.SteelConnectionsDB;
using Autodesk.Windows;
using UserInterfaceUtility.Framework.Processes;
using Window = System.Windows.Window;
using System.Windows.Threading;


namespace Autodesk.SteelConnectionsUI
{
    public partial class JointDesignPage : System.Windows.Controls.UserControl, IControlHost, IDisposable, IJointUINotifications
    {
        const int WM_USER = 0x0400;

        /// <summary>
        /// Message ids that the hosted native torsor page can send; ControlMsgFilter turns them
        /// into enabling or disabling of the torsor controls.
        /// </summary>
        const int WM_USE_AUTOMATIC_VALS = 0x0901;
        const int WM_USE_DETAIL_TORSORS = 0x0902;

        /// <summary>
        /// Filled from analysis results in the constructor. It is passed to MemorySMJoint and to
        /// the presize and verify requests. It stays empty if loading throws.
        /// </summary>
        private List<NodeData> _nodesData = new List<NodeData>();
        /// <summary>
        /// Maps each module name shown in the combo box to the internal module name sent in change
        /// requests. It stays null until FillItems finds a joint that reports modules.
        /// </summary>
        private Dictionary<string, string> _designModulesMap;
        /// <summary>
        /// Key of _designModulesMap for the selected module; only the key "AISC" enables presizing.
        /// </summary>
        private string _currentModule;
        /// <summary>
        /// The short report is read into tbShortReport; the full report (_reportFileName) is opened
        /// by Report_Click. Both paths are replaced after each module change, check or presize.
        /// </summary>
        private string _shortReportFileName;
        private string _reportFileName;

        private Autodesk.Revit.DB.Document _doc;
        private JointDialog _parentDialog;
        /// <summary>
        /// Host of the last native window returned by GetConnectionDesignPages. It is replaced, and
        /// the old one disposed, every time AddSimpleTorsorPage finds pages.
        /// </summary>
        private WPFControlHost _simpleTorsorPage;
        /// <summary>
        /// Created by whichever method first finds the joint, then reused with only its Joint
        /// reassigned, so pages from later calls share one in-memory joint.
        /// </summary>
        private MemorySMJoint _memSMJoint;
        /// <summary>
        /// While true, event handlers return at once. Setting ItemsSource and SelectedItem in
        /// FillItems can raise SelectionChanged, and this stops that from sending a module change
        /// back to the model.
        /// </summary>
        private bool _isDuringInitDialog;

        public System.Windows.UIElement UIElement => this;

        public JointDesignPage(Autodesk.Revit.DB.Document doc, JointDialog parent)
        {
            // Set before InitializeComponent so events raised while the XAML loads are ignored
            // too.
            _isDuringInitDialog = true;

            InitializeComponent();

            _doc = doc;
            _parentDialog = parent;

            // If either call throws, the page still opens; _nodesData then keeps the empty list it
            // was initialized with.
            try
            {
                Utils.BuildResultsAccess(SteelConnection.Analyser, doc);
                _nodesData = Utils.GetNodesData(SteelConnection.Analyser, _parentDialog.Handler.Connection);
            }
            catch (Exception)
            {
            }

            // Order matters: FillItems sets _currentModule, _memSMJoint inputs and the report
            // paths that UpdateShortReport reads.
            FillItems();
            ReadPrompts();
            AddSimpleTorsorPage();
            UpdateStatus();
            UpdateShortReport();

            _isDuringInitDialog = false;

            // Registers this page as the target for joint UI notifications, through which the
            // public UpdateUIAfter methods can be reached.
            ChangesFromRvt.CodeCheckUI = this;
        }

        /// <summary>
        /// Loads localized labels by prompt id. '&amp;' becomes '_' because WPF marks access keys
        /// with an underscore. For the settings button, trailing dots are trimmed and exactly three
        /// added, so "Settings." and "Settings" both end as "Settings...".
        /// </summary>
        private void ReadPrompts()
        {
            cbUseDetailedTorsors.Content = HelperMethods.ReadUPS_PRP(203).Replace("&", "_");
            btnTorsors.Content = HelperMethods.ReadUPS_PRP(199).Replace("&", "_");
            btnCheck.Content = HelperMethods.ReadUPS_PRP(208).Replace("&", "_");
            btnPresize.Content = HelperMethods.ReadUPS_PRP(154).Replace("&", "_");
            btnReport.Content = HelperMethods.ReadUPS_PRP(195).Replace("&", "_");
            btnSettings.Content = HelperMethods.ReadUPS_PRP(207).Replace("&", "_").TrimEnd('.') + "...";
            gbHypothesises.Header = HelperMethods.ReadUPS_PRP(197);
            tbStatus.Text = HelperMethods.ReadUPS_PRP(152);
            tbNSAModule.Text = HelperMethods.ReadUPS_PRP(120634);
            gbCalcOptions.Header = HelperMethods.ReadUPS_PRP(205);
        }

        /// <summary>
        /// Resolves the joint: connection id to external handle, handle to FilerObject, then cast
        /// to UserAutoConstructionObject. If any step yields nothing, the current page is left
        /// untouched.
        /// </summary>
        private void AddSimpleTorsorPage()
        {
            var attachments = SteelModelManager.Instance.GetAttachments(_doc);
            if (attachments == null)
                return;

            using (new FabricationTransaction(_doc, true, "get AS connection info"))
            {
                var revitLink = attachments.RevitLink;
                var fHandle = revitLink.GetExtHandle(_parentDialog.Handler.Connection.Id);
                if (!string.IsNullOrEmpty(fHandle))
                {
                    var filerObject = FilerObject.GetFilerObjectByHandle(fHandle);
                    if (null != filerObject)
                    {
                        var joint = filerObject as UserAutoConstructionObject;
                        if (null != joint)
                        {
                            if (_memSMJoint == null)
                            {
                                _memSMJoint = new MemorySMJoint(joint, _doc, _parentDialog.Handler, _nodesData);
                            }
                            else
                            {
                                _memSMJoint.Joint = joint;
                            }

                            // Returns native window handles and their tab names as parallel
                            // arrays; the lengths must match before any handle is used.
                            joint.GetConnectionDesignPages(_memSMJoint, out IntPtr[] pageHandles, out string[] pageNames);
                            if (pageHandles != null && pageNames != null && pageHandles.Length == pageNames.Length && pageHandles.Length > 0)
                            {
                                // With 4 handles, indices 0 to 2 are destroyed and index 3 is
                                // hosted.
                                for (var i = 0; i < pageHandles.Length - 1; i++) //keep last hWnd - simple torsor page is inserted as last in the list of handles
                                {
                                    NativeMethods.DestroyWindow(pageHandles[i]);
                                }

                                // The old host is removed and disposed before the new one is
                                // wrapped, so repeated calls leave exactly one simple-torsor page
                                // in the panel.
                                spSimpleTorsors.Children.Clear();
                                _simpleTorsorPage?.Dispose();
                                _simpleTorsorPage = new WPFControlHost(pageHandles[pageHandles.Length - 1]);
                                // Routes messages from the native page to ControlMsgFilter.
                                _simpleTorsorPage.HookMessages += ControlMsgFilter;
                                spSimpleTorsors.Children.Add(_simpleTorsorPage);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the joint's stored settings into the controls. It runs inside a transaction that
        /// is committed at the end.
        /// </summary>
        private void FillItems()
        {
            var attachments = SteelModelManager.Instance.GetAttachments(_doc);
            if (attachments == null)
                return;

            using(var tr = new FabricationTransaction(_doc, true, "fill items"))
            {
                var revitLink = attachments.RevitLink;
                var fHandle = revitLink.GetExtHandle(_parentDialog.Handler.Connection.Id);
                if (!string.IsNullOrEmpty(fHandle))
                {
                    var filerObject = FilerObject.GetFilerObjectByHandle(fHandle);
                    if (null != filerObject)
                    {
                        var joint = filerObject as UserAutoConstructionObject;
                        if (null != joint)
                        {
                            // Defaults to false when the module filer or its "AutomaticValues"
                            // item is absent. The filer key is the module name followed by its
                            // standard.
                            bool useAutomaticValues = false;
                            var moduleFiler = joint.SaveNSAModuleFiler(joint.NSAModuleName + joint.NSAModuleStandard);
                            if (moduleFiler != null)
                            {
                                var useAutomaticValsObj = moduleFiler.ReadItem("AutomaticValues");
                                if (useAutomaticValsObj != null)
                                {
                                    useAutomaticValues = Convert.ToBoolean(useAutomaticValsObj);
                                }
                            }

                            joint.GetAvailableDesignModules(out _designModulesMap, out string currentModule);
                            if (_designModulesMap != null && _designModulesMap.Count > 0)
                            {
                                // Prefers the displayed key whose internal name matches the
                                // joint's module.
                                if (_designModulesMap.ContainsValue(joint.NSAModuleInternalName))
                                {
                                    _currentModule = _designModulesMap.FirstOrDefault(x => x.Value == joint.NSAModuleInternalName).Key;
                                }

                                // Falls back to the first listed module. For example, if the
                                // joint's internal name is not among the map's values,
                                // _currentModule stays null and the first key is selected.
                                if (string.IsNullOrEmpty(_currentModule) || !_designModulesMap.ContainsKey(_currentModule))
                                {
                                    _currentModule = _designModulesMap.Keys.ToList().FirstOrDefault();
                                }

                                cbDesignModules.ItemsSource = _designModulesMap.Keys;
                                cbDesignModules.SelectedItem = _currentModule;

                                // Presizing is offered only for "AISC". For every other module,
                                // automatic values are forced off so the torsor controls stay
                                // editable.
                                if (_currentModule == "AISC")
                                {
                                    btnPresize.IsEnabled = true;
                                }
                                else
                                {
                                    btnPresize.IsEnabled = false;
                                    useAutomaticValues = false;
                                }

                                cbUseDetailedTorsors.IsChecked = joint.UseDetailedTorsors;
                                // false keeps this from sending a change request while the page is
                                // being filled.
                                EnableTorsorsButtons(useAutomaticValues, false);

                                // true asks for the short report path, false for the full report.
                                _shortReportFileName = joint.GetLastReportFilename(true);
                                _reportFileName = joint.GetLastReportFilename(false);
                            }
                        }
                    }
                }

                tr.Commit();
            }
        }

        private void UpdateShortReport()
        {
            // Cleared first so a missing file, or a null path for which File.Exists returns false,
            // shows an empty box rather than stale text.
            tbShortReport.Text = String.Empty;
            if (File.Exists(_shortReportFileName))
            {
                StreamReader sr = new StreamReader(_shortReportFileName);
                tbShortReport.Text = sr.ReadToEnd();
                sr.Close();
            }
        }

        private void EnableTorsorsButtons(bool useAutomaticValues, bool updateJoint = true)
        {
            // Automatic values disable both torsor controls. Otherwise the checkbox is enabled,
            // and the torsors button follows its checked state.
            if (useAutomaticValues)
            {
                cbUseDetailedTorsors.IsEnabled = false;
                btnTorsors.IsEnabled = false;
            }
            else
            {
                cbUseDetailedTorsors.IsEnabled = true;
                btnTorsors.IsEnabled = cbUseDetailedTorsors.IsChecked.GetValueOrDefault();
            }

            // When updateJoint is true, the checkbox state is also sent to the model as 1 or 0.
            // This is skipped during initialization and when there are fewer than two modules.
            if (updateJoint)
            {
                if (_isDuringInitDialog || _designModulesMap.Count < 2)
                {
                    return;
                }

                if (_parentDialog != null && _parentDialog.Handler.Connection != null)
                {
                    // Resyncs _currentModule with the combo before the request is built.
                    _currentModule = cbDesignModules.SelectedItem.ToString();
                    ChangeUseDetailedTorsors( cbUseDetailedTorsors.IsChecked.GetValueOrDefault() ? 1 : 0);
                }
            }
        }

        private IntPtr ControlMsgFilter(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // Calls the overload with updateJoint left true, so besides disabling the controls
                // it may send the detailed-torsor state to the model.
                case WM_USE_AUTOMATIC_VALS:
                    EnableTorsorsButtons(true);
                    handled = true;
                    break;

                case WM_USE_DETAIL_TORSORS:
                    // Only re-enables the controls; no request is sent.
                    EnableTorsorsButtons(false,false);
                    handled = true;
                    break;

                default:
                    // Unknown messages are left for the host's default handling; the return value
                    // is always zero.
                    handled = false;
                    break;
            }

            return IntPtr.Zero;
        }

        private void SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // With a single module there is nothing to switch to, and during initialization the
            // change comes from FillItems itself.
            if (_isDuringInitDialog || _designModulesMap.Count < 2)
            {
                return;
            }

            if (_parentDialog != null && _parentDialog.Handler.Connection != null)
            {
                // Stored before the request so UpdateUIAfterDesignModuleChanged can apply the
                // "AISC" rule to the new module.
                _currentModule = cbDesignModules.SelectedItem.ToString();

                var attachments = SteelModelManager.Instance.GetAttachments(_doc);
                if (attachments == null)
                    return;

                var revitLink = attachments.RevitLink;
                var uniqueIdCon = revitLink.GetExtUniqueId(revitLink.GetExtHandle(_parentDialog.Handler.Connection.Id));
                // The request carries the internal module name (the map value), not the displayed
                // key, plus all material ids.
                var args = new ChangeInfo_JointDesignModuleChange(uniqueIdCon, _designModulesMap[_currentModule],
                    attachments.DefProvider.GetAllRevitMaterialIds());
                _parentDialog.Handler.MakeRequest(Autodesk.SteelConnectionsDB.RequestId.kModify, args);
            }
        }

        private void Report_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if(_isDuringInitDialog)
            {
                return;
            }

            // Nothing happens when no full report exists yet.
            if (File.Exists(_reportFileName))
            {
                ProcessUtils.ProcessStart(_reportFileName , null, true, true);
            }
        }

        private void Presize_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if(_isDuringInitDialog)
            {
                return;
            }

            // Builds a presize request (kPresizeJoint) with the node data.
            // UpdateUIAfterCheckOrPresize is the public method that stores the resulting status
            // and report paths.
            var attachments = SteelModelManager.Instance.GetAttachments(_doc);
            if (attachments == null)
                return;

            var revitLink = attachments.RevitLink;
            var uniqueIdCon = revitLink.GetExtUniqueId(revitLink.GetExtHandle(_parentDialog.Handler.Connection.Id));
            var args = new ChangeInfo_JointDesignChange(SteelElementChangeType.kPresizeJoint, uniqueIdCon,attachments.DefProvider.GetAllRevitMaterialIds(), _nodesData);

            _parentDialog.Handler.MakeRequest(RequestId.kModifyFromUIWeb, args);
        }

        private void Check_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if(_isDuringInitDialog)
            {
                return;
            }

            // Same request shape as Presize_Click, with kVerifyJoint as the change type.
            var attachments = SteelModelManager.Instance.GetAttachments(_doc);
            if (attachments == null)
                return;

            var revitLink = attachments.RevitLink;
            var uniqueIdCon = revitLink.GetExtUniqueId(revitLink.GetExtHandle(_parentDialog.Handler.Connection.Id));
            var args = new ChangeInfo_JointDesignChange(SteelElementChangeType.kVerifyJoint, uniqueIdCon,attachments.DefProvider.GetAllRevitMaterialIds(), _nodesData);

            _parentDialog.Handler.MakeRequest(RequestId.kModifyFromUIWeb, args);
        }

        private void Torsors_Click(Object sender, System.Windows.RoutedEventArgs e)
        {
            if(_isDuringInitDialog)
            {
                return;
            }

            var attachments = SteelModelManager.Instance.GetAttachments(_doc);
            if (attachments == null)
                return;

            // The joint is resolved the same way as in AddSimpleTorsorPage; the transaction is
            // committed at the end.
            using(var tr = new FabricationTransaction(_doc, true, "get connection data"))
            {
                var revitLink = attachments.RevitLink;
                var fHandle = revitLink.GetExtHandle(_parentDialog.Handler.Connection.Id);
                if (!string.IsNullOrEmpty(fHandle))
                {
                    var filerObject = FilerObject.GetFilerObjectByHandle(fHandle);
                    if (null != filerObject)
                    {
                        var joint = filerObject as UserAutoConstructionObject;
                        if (null != joint)
                        {
                            if (_memSMJoint == null)
                            {
                                _memSMJoint = new MemorySMJoint(joint, _doc, _parentDialog.Handler, _nodesData);
                            }
                            else
                            {
                                _memSMJoint.Joint = joint;
                            }

                            joint.GetConnectionDesignPages(_memSMJoint, out IntPtr[] hWnds, out string[] namesForTabs);
                            //skip first Generic data tab
                            if (hWnds != null && namesForTabs != null && hWnds.Length == namesForTabs.Length && namesForTabs.Length > 1)
                            {
                                List<WPFControlHost> controlHosts = new List<WPFControlHost>();
                                List<string> namesTabs = new List<string>();
                                // Skips index 0 and the last handle, the simple-torsor page. With
                                // 4 handles, indices 1 and 2 become tabs; with 2, the dialog opens
                                // with no tabs.
                                for (int i = 1; i < hWnds.Length - 1; i++)
                                {
                                    controlHosts.Add(new WPFControlHost(hWnds[i]));
                                    namesTabs.Add(namesForTabs[i]);
                                }

                                // The window title is the second tab name with every '1' character
                                // removed.
                                ContainerWindow objContainerWindow = new ContainerWindow(Utils.GetParentWindowHandle(this),controlHosts,namesTabs, namesForTabs[1].Replace("1", ""), 340, 530, true);

                                if (objContainerWindow != null)
                                {
                                    // Edits are held in memory while the dialog is open. OK writes
                                    // the efforts and Cancel resets them, and the flag is cleared
                                    // either way.
                                    _memSMJoint.SaveEffortsOnDemand = true;
                                    if (objContainerWindow.ShowDialog().GetValueOrDefault())
                                    {
                                        _memSMJoint.SaveEffortsData();
                                    }
                                    else
                                    {
                                        _memSMJoint.ResetEfforts();
                                    }
                                    _memSMJoint.SaveEffortsOnDemand = false;
                                }

                                // Every returned handle is destroyed afterwards, including those
                                // not wrapped in a host.
                                foreach (IntPtr hWnd in hWnds)
                                {
                                    NativeMethods.DestroyWindow(hWnd);
                                }
                            }
                        }
                    }
                }

                tr.Commit();
            }
        }

        private void Settings_Click(Object sender, System.Windows.RoutedEventArgs e)
        {
            if(_isDuringInitDialog)
            {
                return;
            }

            var attachments = SteelModelManager.Instance.GetAttachments(_doc);
            if (attachments == null)
                return;

            using(var tr = new FabricationTransaction(_doc, true, "get connection data"))
            {
                var revitLink = attachments.RevitLink;
                var fHandle = revitLink.GetExtHandle(_parentDialog.Handler.Connection.Id);
                if (!string.IsNullOrEmpty(fHandle))
                {
                    var filerObject = FilerObject.GetFilerObjectByHandle(fHandle);
                    if (null != filerObject)
                    {
                        var joint = filerObject as UserAutoConstructionObject;
                        if (null != joint)
                        {
                            if (_memSMJoint == null)
                            {
                                _memSMJoint = new MemorySMJoint(joint, _doc, _parentDialog.Handler, _nodesData);
                            }
                            else
                            {
                                _memSMJoint.Joint = joint;
                            }

                            // Only the first page, the module-specific settings, is shown here.
                            joint.GetConnectionDesignPages(_memSMJoint, out IntPtr[] hWnds, out string[] namesForTabs);
                            if (hWnds != null && namesForTabs != null && hWnds.Length == namesForTabs.Length && namesForTabs.Length > 0)
                            {
                                var controlHosts = new List<WPFControlHost>(){new WPFControlHost(hWnds[0])};
                                var namesTabs = new List<string>(){namesForTabs[0]};
                                
                                ContainerWindow objContainerWindow = new ContainerWindow(Utils.GetParentWindowHandle(this), controlHosts, namesTabs, namesForTabs[0], 400, 500, false);

                                if (objContainerWindow != null)
                                {
                                    // Holds module-specific edits in memory. OK saves them; Cancel
                                    // leaves them unsaved.
                                    _memSMJoint.SaveNSAModuleSpecificDataOnDemand = true;
                                    if (objContainerWindow.ShowDialog().GetValueOrDefault())
                                    {
                                        _memSMJoint.SaveData();
                                    }
                                    _memSMJoint.SaveNSAModuleSpecificDataOnDemand = false;
                                }

                                foreach (IntPtr hWnd in hWnds)
                                {
                                    NativeMethods.DestroyWindow(hWnd);
                                }

                                // Rebuilds the simple-torsor page from a fresh
                                // GetConnectionDesignPages call so it reflects any saved settings.
                                AddSimpleTorsorPage();
                            }
                        }
                    }
                }

                tr.Commit();
            }
        }

        private void UseDetailedTorsors_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if(_isDuringInitDialog)
            {
                return;
            }

            // Only sends the new state. Enabling of btnTorsors is left to
            // UpdateUIAfterUseDetailedTorsorsChanged.
            var cb = sender as System.Windows.Controls.CheckBox;
            if (cb != null)
            {
                ChangeUseDetailedTorsors(cb.IsChecked.GetValueOrDefault() ? 1 : 0);
            }
        }

        /// <summary>
        /// Sends the detailed-torsor flag (1 on, 0 off) for this connection, identified by the
        /// unique id derived from its external handle.
        /// </summary>
        private void ChangeUseDetailedTorsors(int newVal)
        {
            var attachments = SteelModelManager.Instance.GetAttachments(_doc);
            if (attachments == null)
                return;

            var revitLink = attachments.RevitLink;
            var uniqueIdCon = revitLink.GetExtUniqueId(revitLink.GetExtHandle(_parentDialog.Handler.Connection.Id));
            var args = new ChangeInfo_JointDesignModuleUseDetailedTorsorsChange(uniqueIdCon, newVal,attachments.DefProvider.GetAllRevitMaterialIds());
            _parentDialog.Handler.MakeRequest(Autodesk.SteelConnectionsDB.RequestId.kModifyFromUIWeb, args);
        }

        private void UpdateStatus()
        {
            // Reads the status kept on the handler, which UpdateUIAfterCheckOrPresize sets. OK
            // shows green; WARN and every other status show red, each with its own prompt.
            switch (_parentDialog.Handler.CheckStatus)
            {
                case UserAutoConstructionObject.NodeStatus.OK:
                    {
                        tbStatusText.Foreground = System.Windows.Media.Brushes.Green;
                        tbStatusText.Text = HelperMethods.ReadUPS_PRP(191);
                        break;
                    }
                case UserAutoConstructionObject.NodeStatus.WARN:
                    {
                        tbStatusText.Foreground = System.Windows.Media.Brushes.Red;
                        tbStatusText.Text = HelperMethods.ReadUPS_PRP(192);
                        break;
                    }
                default:
                    {
                        tbStatusText.Foreground = System.Windows.Media.Brushes.Red;
                        tbStatusText.Text = HelperMethods.ReadUPS_PRP(190);
                        break;
                    }
            }
        }

        #region public methods
        /// <summary>
        /// Applies the same "AISC" rule as FillItems to the module stored by SelectionChanged. It
        /// then refreshes the checkbox, report paths, torsor page, status and short report.
        /// </summary>
        public void UpdateUIAfterDesignModuleChanged(bool useAutomaticValues, bool useDetailedTorsors, string reportFileName, string shortReportFileName)
        {
            if (_currentModule == "AISC")
            {
                btnPresize.IsEnabled = true;
            }
            else
            {
                btnPresize.IsEnabled = false;
                useAutomaticValues = false;
            }

            cbUseDetailedTorsors.IsChecked = useDetailedTorsors;
            EnableTorsorsButtons(useAutomaticValues, false);

            _shortReportFileName = shortReportFileName;
            _reportFileName = reportFileName;

            AddSimpleTorsorPage();
            UpdateStatus();
            UpdateShortReport();
        }

        public void UpdateUIAfterCheckOrPresize(bool codeCheckPassed, string reportFileName, string shortReportFileName)
        {
            _reportFileName = reportFileName;
            _shortReportFileName = shortReportFileName;
            // Stored on the handler because UpdateStatus reads it from there: true maps to OK,
            // false to WARN.
            _parentDialog.Handler.CheckStatus = (codeCheckPassed) ? UserAutoConstructionObject.NodeStatus.OK : UserAutoConstructionObject.NodeStatus.WARN;

            UpdateStatus();
            UpdateShortReport();
        }

        public void UpdateUIAfterUseDetailedTorsorsChanged(int useDetailedTorsors)
        {
            // The button is enabled only for the value 1; any other value disables it.
            btnTorsors.IsEnabled = (useDetailedTorsors == 1);
            AddSimpleTorsorPage();
        }
        #endregion

        #region dispose
        /// <summary>
        /// Makes repeated Dispose calls do nothing.
        /// </summary>
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Drops the parent reference and releases the native host and in-memory joint this
                // page created, then clears the node data.
                _parentDialog = null;
                if (_simpleTorsorPage != null)
                {
                    _simpleTorsorPage.Dispose();
                    _simpleTorsorPage = null;
                }
                if (_memSMJoint != null)
                {
                    _memSMJoint.Dispose();
                    _memSMJoint = null;
                }
                if (_nodesData != null)
                {
                    _nodesData.Clear();
                    _nodesData = null;
                }
                

                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
