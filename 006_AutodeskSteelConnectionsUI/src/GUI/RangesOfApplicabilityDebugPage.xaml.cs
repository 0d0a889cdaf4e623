/*
 * Lists every applicability condition from the ranges data as a grid row and checks each row
 * against the structural connection that was selected when the control was built. The constructor
 * finds that connection, registers a cached force provider add-in filled from the elements joined
 * to it, and then builds the UI and fills the grid. Validation reads an add-in name and a force
 * path from the two combo boxes and marks each row as passed or failed. Unloading deregisters the
 * cached add-in. Rows raise change notifications for IsRange and Passed so the grid can show their
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using System.Data;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using Autodesk.AdvanceSteel.ConstructionTypes;
using static Autodesk.AdvanceSteel.ApplicabilityRanges.RuleApplicabilityProperty;
using static Autodesk.AdvanceSteel.ApplicabilityRanges.RuleApplicabilityCondition;
using Autodesk.AdvanceSteel.ApplicabilityRanges;

using Autodesk.Revit.DB.Structure.StructuralSections;
using DotNetRoots.Convert;

using Autodesk.SteelConnectionsDB;
using Autodesk.SteelConnections.ASRvtGeomConversions;


namespace Autodesk.SteelConnectionsUI.GUI
{
    public partial class RangesOfApplicabilityDebugUI : UserControl
    {
        /// <summary>
        /// Mounting registers the cached add-in under this name, and removal looks it up by the
        /// same name, so the two must stay in step.
        /// </summary>
        static readonly string CachedAddInName = "RobotCached";

        /// <summary>
        /// Idx equals each entry's list position (0 to 17). It sets the order of parameter types
        /// when rows are sorted, and ParameterTypeIdx uses it to map between a combo index and a
        /// property id.
        /// </summary>
        public static List<ComboValue> _comboValues =
            new List<ComboValue>
            {
                new ComboValue("Fx", RuleApplicabilityPropertyId.kFx , 0),
                new ComboValue("Fy", RuleApplicabilityPropertyId.kFy , 1),
                new ComboValue("Fz", RuleApplicabilityPropertyId.kFz , 2),
                new ComboValue("Mx", RuleApplicabilityPropertyId.kMx , 3),
                new ComboValue("My", RuleApplicabilityPropertyId.kMy , 4),
                new ComboValue("Mz", RuleApplicabilityPropertyId.kMz , 5),
                new ComboValue("Material_Name", RuleApplicabilityPropertyId.kMaterial_Name , 6),
                new ComboValue("Material_Fu", RuleApplicabilityPropertyId.kMaterial_Fu , 7),
                new ComboValue("Material_Fy", RuleApplicabilityPropertyId.kMaterial_Fy , 8),
                new ComboValue("Material_E", RuleApplicabilityPropertyId.kMaterial_E , 9),
                new ComboValue("Section_Name", RuleApplicabilityPropertyId.kSection_Name , 10),
                new ComboValue("Section_Class", RuleApplicabilityPropertyId.kSection_Class , 11),
                new ComboValue("Section_Height", RuleApplicabilityPropertyId.kSection_Height , 12),
                new ComboValue("Section_Width", RuleApplicabilityPropertyId.kSection_Width , 13),
                new ComboValue("Section_WebThickness", RuleApplicabilityPropertyId.kSection_WebThickness , 14),
                new ComboValue("Section_FlageThickness", RuleApplicabilityPropertyId.kSection_FlangeThickness , 15),
                new ComboValue("Section_Weight", RuleApplicabilityPropertyId.kSection_Weight , 16),
                new ComboValue("Section_Shape", RuleApplicabilityPropertyId.kSection_Shape , 17)
            };

        private Document myDoc;
        private RangesOfApplicabilityDataUI myRangesDataUI;
        private ElementId targetConnId = ElementId.InvalidElementId;

        /// <summary>
        /// One grid row for one condition: Min and Max come from a range condition, and FixedValues
        /// from a list condition.
        /// </summary>
        public class UIRow : INotifyPropertyChanged
        {
            private bool _isRange;
            private int _passed;

            public int ParameterTypeIdx
            {
                // A property id that is not in _comboValues gives -1, so such rows sort ahead of
                // every listed parameter within the same range name and object index.
                get => _comboValues.FirstOrDefault(x => x.Value == ParameterType)?.Idx ?? -1;
                // An index that is not in _comboValues sets ParameterType to null.
                set => ParameterType = _comboValues.FirstOrDefault(x => x.Idx == value)?.Value ?? null;
            }
            public string RangeName { get; set; }
            public RuleApplicabilityPropertyId ParameterType { get; set; }
            public int ObjectIdx { get; set; }
            public bool IsRange
            {
                get => _isRange;
                set
                {
                    _isRange = value;
                    OnPropertyNotify(nameof(IsRange));
                }
            }
            public double Min { get; set; }
            public double Max { get; set; }
            public string FixedValues { get; set; }
            public int Passed
            {
                get => _passed;
                set
                {
                    _passed = value;
                    OnPropertyNotify(nameof(Passed));
                }
            }

            /// <summary>
            /// Validation uses this original condition, not the Min, Max or FixedValues shown in
            /// the grid.
            /// </summary>
            public RuleApplicabilityCondition myCond;

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyNotify([CallerMemberName] string name = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }

            public UIRow(RuleApplicabilityCondition cond, string strCase)
            {
                ParameterType = cond.PropertyId;
                ObjectIdx = cond.ObjectId;
                RangeName = strCase;
                // Only kDoubleRange is read as a range; every other condition type takes the list
                // branch below.
                IsRange = cond.Type == ePropType.kDoubleRange;
                myCond = cond;

                Min = Max = 0;
                FixedValues = "";

                if (IsRange)
                {
                    Min = (double)(cond as RuleApplicabilityConditionRange).MinVal.Value;
                    Max = (double)(cond as RuleApplicabilityConditionRange).MaxVal.Value;
                }
                else
                {
                    RuleApplicabilityConditionList ruleApplicabilityConditionList = cond as RuleApplicabilityConditionList;
                    // Items are appended with no separator, so list values 1 and 2 show as "12".
                    foreach (var data in ruleApplicabilityConditionList.Items)
                    {
                        if (ParameterType == RuleApplicabilityPropertyId.kSection_Shape)
                        {
                            // The stored value is cast through int to StructuralSectionShape, so
                            // the grid shows the shape's internal name instead of the raw number.
                            SectionShapeUI ssUI = new SectionShapeUI((StructuralSectionShape)(int)data.Value);
                            FixedValues += ssUI.InternalName;
                        }
                        else
                            FixedValues += data.Value.ToString();
                    }
                }

                // -1 means not yet validated; ValidateRanges later sets 1 for a pass and 0 for a
                // failure.
                Passed = -1;
            }
        }

        List<UIRow> UiRows = new List<UIRow>();

        public
        RangesOfApplicabilityDebugUI(Document doc, RangesOfApplicabilityDataUI rangesDataUI)
        {
            myDoc = doc;
            myRangesDataUI = rangesDataUI;
            // This must come before MountCachedForceProvider, which reads targetConnId to decide
            // whether to fill and register the add-in.
            targetConnId = FindCurrentConnectionId();

            MountCachedForceProvider();

            InitializeComponent();
            InitializeMyCompoments();
        }

        private void On_Unloaded(object sender, EventArgs e)
        {
            RemoveCachedForceProvider();
        }

        private void MountCachedForceProvider()
        {
            // The add-in is registered only when a connection was found and filling its paths and
            // data succeeded; otherwise it is dropped unregistered.
            CachedForcePropviderAddIn fpa = new CachedForcePropviderAddIn(CachedAddInName);
            bool bSuccess = false;
            if (targetConnId != ElementId.InvalidElementId)
            {
                if (myDoc.GetElement(targetConnId) is Autodesk.Revit.DB.Structure.StructuralConnectionHandler conn)
                {
                    List<ElementId> idsJoined = conn.GetConnectedElementIds().ToList();
                    // Data is filled from the "Robot" provider for the elements joined to the
                    // selected connection.
                    bSuccess = fpa.FillPathsAndDataFrom("Robot", idsJoined, myDoc);
                }
            }

            if (bSuccess)
                ForceProviderAddInManager.GetInstance().RegisterAddIn(fpa);
        }

        private void RemoveCachedForceProvider()
        {
            // If mounting never registered the add-in, the lookup finds nothing and no
            // deregistration happens.
            var addIn = ForceProviderAddInManager.GetInstance().GetAddIn(CachedAddInName);
            if (addIn != null)
                ForceProviderAddInManager.GetInstance().DeregisterAddIn(addIn);
        }

        private ElementId FindCurrentConnectionId()
        {
            ElementId id = ElementId.InvalidElementId;
            {
                Element el = null;
                Autodesk.Revit.UI.UIDocument uiDoc = new Autodesk.Revit.UI.UIDocument(myDoc);
                if (uiDoc.Selection != null)
                {
                    // Only the first selected element that is a connection handler is used; other
                    // selected elements are ignored, and with none the id stays InvalidElementId.
                    el = uiDoc.Selection?.GetElementIds()?.Select(id => myDoc.GetElement(id))?.Where(el => el is Autodesk.Revit.DB.Structure.StructuralConnectionHandler)?.FirstOrDefault();

                    if (el != null)
                        id = el.Id;
                }
            }
            return id;
        }

        private void PopulateDataAll()
        {
            // Clearing first lets Reload rebuild the rows without duplicating them.
            UiRows.Clear();
            var ranges = myRangesDataUI;
            foreach (var r in ranges.RangeTable.Rows)
            {
                foreach (var cond in r.Ranges)
                {
                    UiRows.Add(new UIRow(cond, r.Key));
                }
            }
            // Rows are ordered by range name, then object index, then the parameter's position in
            // _comboValues.
            UiRows.Sort((r1, r2) =>
            {
                int res = r1.RangeName.CompareTo(r2.RangeName);
                if (res == 0)
                    res = r1.ObjectIdx.CompareTo(r2.ObjectIdx);
                if (res == 0)
                    res = r1.ParameterTypeIdx.CompareTo(r2.ParameterTypeIdx);
                return res;
            });
            // The same List instance is assigned again and List raises no change events, so
            // Refresh is needed for the grid to show new or reordered rows.
            MyDataGrid.ItemsSource = UiRows;
            MyDataGrid.Items.Refresh();
        }

        public void InitializeMyCompoments()
        {
            PopulateDataAll();

            ComboParamName.ItemsSource = _comboValues;

            // "Robot" is left out of the choices. The cached add-in, which is registered before
            // this runs, can appear here.
            List<string> strNames = ForceProviderAddInManager.GetInstance().GetAddInNames().
                Where(name => name != "Robot").ToList();

            EditForceAddInCombo.ItemsSource = strNames;
        }

        private void Reload_Click(object sender, RoutedEventArgs e)
        {
            PopulateDataAll();
        }

        private void ForceAddInCombo_SelectionChanged(object sender, RoutedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            string addInName = (cb.SelectedItem as string);
            // The path list depends on the chosen add-in, so it is reloaded every time the
            // selection changes.
            List<string> paths = ForceProviderAddInManager.GetInstance().GetForcePaths(addInName, myDoc);
            EditForcePathCombo.ItemsSource = paths;
        }

        private void Validate_Click(object sender, RoutedEventArgs e)
        {
            ValidateRanges();
        }

        void ValidateRanges()
        {
            // The steel model manager's tasks run for the document before any row is checked.
            SteelModelManager.Instance.ExecuteAllTasks(myDoc, true);
            string addInName = EditForceAddInCombo.Text;
            string path = EditForcePathCombo.Text;

            foreach (var row in UiRows)
            {
                // All rows are reset first, so they stay marked as unchecked if validation cannot
                // run.
                row.Passed = -1;
            }

            if (targetConnId != ElementId.InvalidElementId)
            {
                if (myDoc.GetElement(targetConnId) is Autodesk.Revit.DB.Structure.StructuralConnectionHandler conn)
                {
                    foreach (var row in UiRows)
                    {
                        // Each row is checked against its own stored condition, using the add-in
                        // and path typed or chosen in the combos.
                        var r = ApplicabilityRangeValidator.Validate(conn, row.myCond, addInName, path);
                        if (r == eValidationResult.kPass)
                        {
                            row.Passed = 1;
                        }
                        else
                        {
                            // Any result other than kPass is shown as a failure.
                            row.Passed = 0;
                        }
                    }
                }
                else
                {
                    SteelModelManager.Instance.UIProxy?.DisplayWarning("Warning", 
                        "Id is not of a connection instance.", ""); 
                }

            }
            else
            {
                // This branch is reached when no connection handler was selected when the control
                // was built.
                SteelModelManager.Instance.UIProxy?.DisplayWarning("Warning", "Not a number.", "");
            }

            // Refresh makes the grid show the new Passed values for all rows, including the -1
            // values set by the reset above.
            MyDataGrid.ItemsSource = UiRows;
            MyDataGrid.Items.Refresh();
        }
    }
}
