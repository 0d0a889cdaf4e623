/*
 * Hosts the ranges-of-applicability page and binds it to the ranges data. When a Revit debug mode
 * flag is set, it adds the debug grid as an extra column once the grid has loaded. ComboValue
 * pairs a display name with a rule property id and an index used by that debug grid. Picking an
 * input member tab sets the driver index, sends the member id to the parent window and flashes the
 * tab contents.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Autodesk.Revit.DB;
using static Autodesk.AdvanceSteel.ApplicabilityRanges.RuleApplicabilityProperty;
using static Autodesk.AdvanceSteel.ApplicabilityRanges.RuleApplicabilityCondition;
using static Autodesk.AdvanceSteel.ApplicabilityRanges.RuleApplicabilityRangeTable;
using Autodesk.SteelConnections.ASRvtGeomConversions;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.ApplicabilityRanges;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.SteelConnectionsDB;


namespace Autodesk.SteelConnectionsUI.GUI
{
    /// <summary>
    /// Idx is an explicit ordering key kept separately from the property id itself.
    /// </summary>
    public class ComboValue
    {
        public ComboValue(string n, RuleApplicabilityPropertyId steelPropId, int nIdx)
        {
            Name = n;
            Value = steelPropId;
            Idx = nIdx;
        }

        public string Name { get; set; }

        public RuleApplicabilityPropertyId Value { get; set; }

        public int Idx { get; set; }
    }

    /// <summary>
    /// Interaction logic for RangesOfAplicabilityPage.xaml
    /// </summary>
    public partial class RangesOfAplicabilityPage : UserControl
    {
        bool bInited = false;
        public RangesOfApplicabilityDebugUI _uiDebugPage = null;

 
        public RangesOfAplicabilityPage(Document doc, RangesOfApplicabilityDataUI rangesDataUI)
        {
            // Set before InitializeComponent and before the DataContext assignments.
            ParamUnitConverter.CurrentDocument = doc;

            InitializeComponent();
            DataContext = rangesDataUI;

            RangeList.DataContext = rangesDataUI.RangesListData;

            // The debug page is built only under this flag. Otherwise _uiDebugPage stays null and
            // LoadDebugUI does nothing.
            bool bUIDebugModeEnabled =  Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("StructuralConnection_EnableEditRangesDebugUI");
            if (bUIDebugModeEnabled)
            {
                _uiDebugPage = new RangesOfApplicabilityDebugUI(doc, rangesDataUI);
            }
        }

        public IntPtr ParentWinHandle 
        { get; internal set;  }

        void LoadDebugUI()
        {
            // bInited keeps a repeated Loaded event from adding a second column and a second copy
            // of the control.
            if(_uiDebugPage != null && !bInited)
            {
                RangesParametersGrid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(_uiDebugPage.Width)
                });
                RangesParametersGrid.Children.Add(_uiDebugPage);
                // Places the debug page in the column just added, which is the last one.
                System.Windows.Controls.Grid.SetColumn(_uiDebugPage, RangesParametersGrid.ColumnDefinitions.Count - 1);
                RangesParametersGrid.UpdateLayout();
                bInited = true;
            }
        }

        private void InputMembersTabCtl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Checking OriginalSource ignores SelectionChanged events that bubble up from
            // selectors nested inside the tabs.
            if(e.OriginalSource == InputMembersTabCtl && e.AddedItems.Count > 0)
            {
                InputMemberData imd = e.AddedItems[0] as InputMemberData;
                if (imd != null)
                {
                    imd.Parent.parent.InputMembersDataContext.DriverIdx = imd.InputMemberNumber;
                    // The member id travels to the parent window as the message's lParam.
                    NativeMethods.SendMessage(ParentWinHandle, 1026, IntPtr.Zero, new IntPtr(imd.InputMemberId.Value));
                    FlashTabControlContents();
                    // Marks the event handled so it does not bubble further.
                    e.Handled = true;
                }
            }
        }

        private void FlashTabControlContents()
        {
            // The flash is skipped without error if either the storyboard resource or the tab
            // control's Border is missing.
            Storyboard sb = InputMembersTabCtl.Resources["BackgroundFlashAnimation"] as Storyboard;
            if(sb != null)
            {
                Border borderOfTabControl = Autodesk.UI.Windows.WindowsUtils.FindVisualChild<Border>(InputMembersTabCtl) as Border;
                if (borderOfTabControl != null)
                {
                    Storyboard.SetTarget(sb, borderOfTabControl);
                    sb.Begin();
                }
            }
            
        }

        private void OnGridLoaded(object sender, RoutedEventArgs e)
        {
            LoadDebugUI();
        }
    }
}
