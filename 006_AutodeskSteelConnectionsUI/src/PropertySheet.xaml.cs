/*
 * Hosts the native property pages of a steel connection inside a WPF control. GetConnectionPages
 * looks up the connection's construction object through its handle inside a fabrication
 * transaction. It collects page window handles, prompts, optional groups of page indexes and group
 * names, and keeps the returned rule pointer. InitPages builds one button per page, either flat or
 * inside one expander per group, and wraps each page in a WPFControlHost in the same order. A
 * button's Tag is therefore its position in the host list, and ActivatePage uses it to show that
 * page. ClearPages frees the pages through the construction object and disposes the hosts.
 * RefreshUserPages rebuilds only the hosts and keeps the existing buttons.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;
using Autodesk.SteelConnectionsDB;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.SteelConnectionsUI
{
    /// <summary>
    /// Interaction logic for PropertySheet.xaml
    /// </summary>
    public partial class PropertySheet : UserControl
    {
        #region private members
        /// <summary>
        /// Native page handles, indexed by the ints stored in _pagesGroups.
        /// </summary>
        private readonly List<IntPtr> _jointPages = new List<IntPtr>();
        private readonly List<string> _pagesPrompts = new List<string>();
        /// <summary>
        /// Holds one int[] per group, each listing indexes into _jointPages and _pagesPrompts.
        /// </summary>
        private readonly List<object> _pagesGroups = new List<object>();
        private readonly List<string> _groupsNames = new List<string>();
        private readonly List<Expander> _expanders = new List<Expander>();
        private readonly List<Button> _buttons = new List<Button>();
        /// <summary>
        /// Kept in the same order as _buttons, so a button's Tag indexes this list.
        /// </summary>
        private readonly List<IControlHost> _hosterJointPages = new List<IControlHost>();
        private MemorySMJoint _memJoint;
        /// <summary>
        /// Rule pointer returned by GetConnectionPages and passed back to FreeConnectionPages; it
        /// is reset to zero only on a full clear.
        /// </summary>
        private IntPtr _rule = IntPtr.Zero;
        private Document _doc;

        /// <summary>
        /// Header height per expander, subtracted from the 325 available height in InitPages.
        /// </summary>
        private const double EXPANDER_HEIGHT = 25.0;
        #endregion

        #region internal members
        public bool HasGroups
        {
            get;
            set;
        }

        /// <summary>
        /// Set to true only by GetConnectionPages, when every page output is present.
        /// </summary>
        public bool IsValid
        {
            get;
            set;
        }

        internal SteelConnectionHandler Handler
        {
            get;
            private set;
        }
        #endregion

        #region class methods

        /// <summary>
        /// Any exception while fetching or building pages is swallowed, which can leave the sheet
        /// empty; pages are built only when the fetch reports success.
        /// </summary>
        internal PropertySheet(SteelConnectionHandler connHandler, Document doc)
        {
            InitializeComponent();
            Handler = connHandler;
            _doc = doc;
            try
            {
                if (GetConnectionPages())
                {
                    InitPages();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Answers WM_GETDLGCODE with flags asking for arrows, all keys, characters and selection,
        /// so key presses reach the hosted native page instead of being used for WPF navigation.
        /// Any other message is left unhandled and returns zero.
        /// </summary>
        private IntPtr PagesMsgFilter(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            IntPtr IDHELP = IntPtr.Zero;
            handled = false;
            const int WM_GETDLGCODE = 0x0087;//@"The application sends this message to the control when the system requires information about key presses that the control would not process"
            if (msg == WM_GETDLGCODE)
            {
                handled = true;
                const int DLGC_WANTARROWS = 1;
                const int DLGC_WANTALLKEYS = 4;
                const int DLGC_HASSETSEL = 8;
                const int DLGC_WANTCHARS = 0x0080;
                IDHELP = new IntPtr(DLGC_WANTARROWS | DLGC_WANTALLKEYS | DLGC_HASSETSEL | DLGC_WANTCHARS);
            }
            return IDHELP;
        }

        /// <summary>
        /// Clears the hosts while keeping the rule, fetches the pages again and recreates hosts in
        /// the same order InitPages used. Buttons and expanders are kept, so their Tag indexes stay
        /// valid only while the fetch returns the same pages in the same order.
        /// </summary>
        public void RefreshUserPages()
        {
            ClearPages(true);
            GetConnectionPages();

            int index = 0;
            if (!HasGroups)
            {
                for (int ii = index; ii < _jointPages.Count; ++ii)
                {
                    var hoster = new WPFControlHost(_jointPages[ii]);
                    hoster.HookMessages += PagesMsgFilter; //--->send messages to pages
                    _hosterJointPages.Add(hoster);
                }
            }
            else
            {
                for (int ii = index; ii < _pagesGroups.Count; ++ii)
                {
                    int[] pagesIndex = _pagesGroups[ii] as int[];
                    if (null != pagesIndex)
                    {
                        for (int jj = 0; jj < pagesIndex.Length; ++jj)
                        {
                            var hoster = new WPFControlHost(_jointPages[pagesIndex[jj]]);
                            hoster.HookMessages += PagesMsgFilter; //--->send messages to pages
                            _hosterJointPages.Add(hoster);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Frees the pages through the connection's construction object. When the handle is empty,
        /// a new object is created just to make that call. With refresh set, the rule is kept;
        /// otherwise it is zeroed. Both branches dispose and remove every host.
        /// </summary>
        public void ClearPages(bool refresh)
        {
            // when refreshing the properties sheet we don't want to release the MiUserHandler
            if (refresh && _rule != IntPtr.Zero)
            {
                Marshal.AddRef(_rule);
            }
            var attFile = SteelModelManager.Instance.GetAttachments(_doc);
            if (null != attFile)
            {
                using (new FabricationTransaction(_doc, true, "find AS connection"))
                {
                    var rvtLink = attFile.RevitLink;
                    var handle = rvtLink.GetExtHandle(Handler.ConnectionGuid);
                    UserAutoConstructionObject oEntity = null;
                    if (!string.IsNullOrEmpty(handle))
                    {
                        var filer = FilerObject.GetFilerObjectByHandle(handle);

                        if (null != filer)
                        {
                            oEntity = filer as UserAutoConstructionObject;
                        }
                    }
                    else
                    {
                        oEntity = new UserAutoConstructionObject();
                    }


                    if (null != (FilerObject)oEntity)
                    {
                        oEntity.FreeConnectionPages(_rule);
                        oEntity.Dispose();
                    }
                }
            }
            if (refresh)
            {
                int index = 0;
                for (int ii = index; ii < _hosterJointPages.Count; ++ii)
                {
                    _hosterJointPages[ii].Dispose();
                    _hosterJointPages[ii] = null;
                }
                // Starting from index 0, this removes every host, the same as the Clear below.
                _hosterJointPages.RemoveRange(index, _hosterJointPages.Count - index);
            }
            else
            {
                _rule = IntPtr.Zero;

                for (int ii = 0; ii < _hosterJointPages.Count; ++ii)
                {
                    _hosterJointPages[ii].Dispose();
                    _hosterJointPages[ii] = null;
                }
                _hosterJointPages.Clear();
            }
        }

        /// <summary>
        /// The transaction is committed even when no object is found. The rule is boxed so it can
        /// be passed by ref and unboxed into _rule on success. The cached lists are replaced only
        /// when all outputs are non-null and keywords is non-empty; otherwise the old lists stay,
        /// although bRet is still returned.
        /// </summary>
        private bool GetConnectionPages()
        {
            IntPtr[] jointPages = null;
            string[] pagesPrompts = null;
            int[][] pagesGroups = null;
            string[] groupsNames = null;
            string keywords = string.Empty;
            bool bRet = false;
            var attFile = SteelModelManager.Instance.GetAttachments(_doc);
            if (null != attFile)
            {
                using (var trans = new FabricationTransaction(_doc, true, "get connection pages"))
                {
                    var rvtLink = attFile.RevitLink;
                    var handle = rvtLink.GetExtHandle(Handler.ConnectionGuid);
                    if (!string.IsNullOrEmpty(handle))
                    {
                        var filer = FilerObject.GetFilerObjectByHandle(handle);

                        if (null != filer)
                        {
                            var oEntity = filer as UserAutoConstructionObject;
                            if (null != (FilerObject)oEntity)
                            {
                                _memJoint = new MemorySMJoint(oEntity, _doc, Handler);
                                var type = UserAutoConstructionObject.GUIDimension.eNoDimChain;
                                var res = _rule as System.ValueType;
                                bRet = oEntity.GetConnectionPages(ref res, _memJoint, ref jointPages, ref pagesPrompts, ref pagesGroups,
                                    ref groupsNames, ref keywords, ref type);
                                if (bRet && null != res as IntPtr?)
                                {
                                    _rule = (IntPtr)res;
                                }
                            }
                        }
                    }
                    trans.Commit();
                }
            }

            if (bRet && null != jointPages && null != pagesPrompts && null != pagesGroups && null != groupsNames && (!string.IsNullOrEmpty(keywords)))
            {
                IsValid = true;
                _pagesPrompts.Clear();
                _groupsNames.Clear();
                _pagesGroups.Clear();
                _jointPages.Clear();

                // Without groups, _pagesGroups and _groupsNames stay empty after the Clear calls
                // above.
                HasGroups = pagesGroups.Length > 0;
                if (HasGroups)
                {
                    _pagesPrompts.AddRange(pagesPrompts);
                    _jointPages.AddRange(jointPages);
                    _pagesGroups.AddRange(pagesGroups);
                    _groupsNames.AddRange(groupsNames);
                }
                else
                {
                    _pagesPrompts.AddRange(pagesPrompts);
                    _jointPages.AddRange(jointPages);
                }
            }
            return bRet;
        }
        /// <summary>
        /// Each expander's height is capped to leave room for all headers; with 3 groups the cap is
        /// 325 - 3 × 25 = 250. Prompts turn "&amp;&amp;" into "&amp;" and lose surrounding tabs and
        /// spaces. The running index numbers buttons across all groups. For groups [0,2] and [1],
        /// buttons are tagged 0, 1 and 2 and host pages 0, 2 and 1.
        /// </summary>
        private void InitPages()
        {
            spPanelPagesGroups.Children.Clear();
            int index = 0;

            var spHeight = 325 - _pagesGroups.Count * EXPANDER_HEIGHT;

            if (!HasGroups)
            {
                ScrollViewer sv = new ScrollViewer();
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                sv.Height = 317;
                StackPanel sp = new StackPanel();
                for (int ii = 0; ii < _jointPages.Count; ++ii)
                {
                    Button btn = new Button();
                    btn.Click += btn_Click;
                    btn.Template = Resources["ButtonTemplate_Page"] as ControlTemplate;
                    btn.Content = _pagesPrompts[ii].Replace("&&", "&").Trim(new char[] { '\t', ' ' });
                    btn.SetResourceReference(Button.BackgroundProperty, SystemColors.ControlBrushKey);
                    btn.Tag = index++;
                    _buttons.Add(btn);
                    sp.Children.Add(btn);
                    var hoster = new WPFControlHost(_jointPages[ii]);
                    hoster.HookMessages += PagesMsgFilter; //--->send messages to pages
                    _hosterJointPages.Add(hoster);
                }
                sv.Content = sp;
                spPanelPagesGroups.Children.Add(sv);
            }
            else
            {
                for (int ii = 0; ii < _pagesGroups.Count; ++ii)
                {
                    Expander expander = new Expander();
                    expander.Expanded += exp_Expanded;
                    expander.Collapsed += exp_Collapsed;
                    expander.Header = _groupsNames[ii].Replace("&&", "&").Trim(new char[] { '\t', ' '});
                    expander.Template = Resources["ExpanderTemplate"] as ControlTemplate;
                    expander.MaxHeight = spHeight;
                    expander.Tag = ii;
                    _expanders.Add(expander);

                    ScrollViewer sv = new ScrollViewer();
                    sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

                    StackPanel sp = new StackPanel();
                    int[] pagesIndex = _pagesGroups[ii] as int[];
                    if (null != pagesIndex)
                    {
                        for (int jj = 0; jj < pagesIndex.Length; ++jj)
                        {
                            Button btn = new Button();
                            btn.Click += btn_Click;
                            btn.Template = Resources["ButtonTemplate_Page"] as ControlTemplate;
                            btn.Content = _pagesPrompts[pagesIndex[jj]].Replace("&&", "&").Trim(new char[] { '\t', ' ' });
                            btn.SetResourceReference(Button.BackgroundProperty, SystemColors.ControlBrushKey);
                            btn.Tag = index++;
                            _buttons.Add(btn);
                            sp.Children.Add(btn);
                            var hoster = new WPFControlHost(_jointPages[pagesIndex[jj]]);
                            hoster.HookMessages += PagesMsgFilter; //--->send messages to pages
                            _hosterJointPages.Add(hoster);
                        }
                    }
                    sv.Content = sp;
                    expander.Content = sv;

                    spPanelPagesGroups.Children.Add(expander);
                }
            }
            // Opens the first group, if any, and shows the first page.
            if (spPanelPagesGroups.Children.Count > 0)
            {
                int ii = 0;
                int index2 = 0;
                if (_expanders.Count > index2)
                {
                    _expanders[index2].IsExpanded = true;
                }
                if (_buttons.Count > ii)
                {
                    Button btn = _buttons[ii];
                    ActivatePage(btn);
                }
            }
        }
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            ActivatePage(btn);
        }

        /// <summary>
        /// Re-expands the sender when no expander is open, so one group always stays expanded.
        /// </summary>
        private void exp_Collapsed(object sender, RoutedEventArgs e)
        {
            if (_expanders.All(x => !x.IsExpanded))
            {
                (sender as Expander).IsExpanded = true;
            }
        }

        private void exp_Expanded(object sender, RoutedEventArgs e)
        {
            var currExp = sender as Expander;
            if (null != currExp)
            {
                // Tag holds a boxed int compared by reference, so only the sender's own Tag
                // matches and every other expander collapses.
                var restExps = _expanders.Where(x => x.Tag != currExp.Tag);
                foreach (var x in restExps)
                {
                    x.IsExpanded = false;
                }
            }
        }
        /// <summary>
        /// Toggles the expander that contains the clicked button, if there is one.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            var parent = Utils.GetParent<Expander>(sender as Button);
            if (null != parent)
            {
                parent.IsExpanded = !parent.IsExpanded;
            }
        }

        /// <summary>
        /// Marks the button as pressed, resets the others, then parses Tag into an index into
        /// _hosterJointPages and shows that host as the only content.
        /// </summary>
        private void ActivatePage(Button curBtn)
        {
            if (null != curBtn)
            {
                curBtn.Template = Resources["ButtonTemplatePressed_Page"] as ControlTemplate;
                var restBtns = _buttons.Where(x => x.Tag != curBtn.Tag);
                foreach (var x in restBtns)
                {
                    x.Template = Resources["ButtonTemplate_Page"] as ControlTemplate;
                }
                int index = -1;
                if ((null != curBtn.Tag) && int.TryParse(curBtn.Tag.ToString(), out index))
                {
                    spPageContent.Children.Clear();
                    spPageContent.Children.Add(_hosterJointPages[index].UIElement);
                }
            }
        }
        #endregion        
    }
}
