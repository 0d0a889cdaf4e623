/*
 * Shows and edits the crank settings of one rebar bar type in a WPF child window parented to
 * Revit's main window. The constructor fills the read-only bar name and nominal diameter, then
 * binds the window to a CrankTypesViewModel whose rows the grid edits. OK runs a recursive walk of
 * the visual tree looking for binding validation errors. It closes with DialogResult true only
 * when none is found, while Cancel and Escape close without setting it. Length boxes are rewritten
 * in the document's length format when they lose focus, and a save routine writes each filtered
 * row back to the bar type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.WPFFramework;
using Autodesk.Revit.DB.Structure;
using Autodesk.UI.Windows;

namespace RebarSpliceUI.Dialog
{
    public partial class CrankTypesDlg : ChildWindow
    {
        /// <summary>
        /// Supplies the unit settings used to format the diameter and to parse and format lengths;
        /// it is assigned in the constructor before any handler can run.
        /// </summary>
        public Document RevitDocument { get; set; }

        public CrankTypesDlg(CrankTypesViewModel viewModel, Document document, RebarBarType barType)
        {
            InitializeComponent();
            RevitDocument = document;
            UIApplication app = new UIApplication(RevitDocument.Application);
            // Passing Revit's main window handle makes that window the parent of this dialog.
            SetParent(app.MainWindowHandle);
            textBoxBarType.Text = barType.Name;
            // The diameter is formatted with the bar diameter spec, so it follows the document's
            // own unit settings.
            textBoxBarTypeDiameter.Text = ReinforcementUtils.FormatUnits(RevitDocument.GetUnits(), SpecTypeId.BarDiameter, barType.BarNominalDiameter, true, true);

            // The DataContext is set after the text boxes are filled; the XAML bindings resolve
            // against the view model from here on.
            DataContext = viewModel;
            // PreviewKeyDown tunnels down from the window, so Escape is seen even while a text box
            // in the grid has focus.
            PreviewKeyDown += new KeyEventHandler(HandleEsc);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            OnOK();
        }

        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Closing here leaves DialogResult unset, so the dialog does not report itself as
                // accepted.
                Close();
                return;
            }
        }

        private void OnOK()
        {
            // When a control fails validation, ValidateControls has already shown its message and
            // focused it, and the dialog stays open.
            if (ValidateControls(this))
            {
                DialogResult = true;
                Close();
            }
        }


        private void saveCrankTypes()
        {
            // Only rows in the filtered collection are written; rows hidden by the current search
            // text keep their stored values.
            CrankTypesViewModel viewModel = DataContext as CrankTypesViewModel;
            RebarBarType barType = viewModel.BarType;
            foreach (CrankTypeData typeData in viewModel.FilteredCrankTypeData)
            {
                // The auto flag is always written; the five manual values are written only when it
                // is off.
                barType.SetAutoCalculatedCrank(typeData.CrankTypeId, typeData.IsAutoCalculation);
                if (!typeData.IsAutoCalculation)
                {
                    double dVal = 0.0;
                    string error = "";
                    // Each value is parsed on its own, the ratio as a plain number and the others
                    // as reinforcement lengths; text that fails to parse is skipped, which leaves
                    // that field unchanged on the bar type.
                    bool parseResult = UnitFormatUtils.TryParse(RevitDocument.GetUnits(), SpecTypeId.Number, typeData.CrankRatio, out dVal, out error);
                    if (parseResult)
                    {
                        barType.SetCrankRatio(typeData.CrankTypeId, dVal);
                    }
                    parseResult = UnitFormatUtils.TryParse(RevitDocument.GetUnits(), SpecTypeId.ReinforcementLength, typeData.AngledLength, out dVal, out error);
                    if (parseResult)
                    {
                        barType.SetCrankAngledLength(typeData.CrankTypeId, dVal);
                    }
                    parseResult = UnitFormatUtils.TryParse(RevitDocument.GetUnits(), SpecTypeId.ReinforcementLength, typeData.StraightLength, out dVal, out error);
                    if (parseResult)
                    {
                        barType.SetCrankStraightLength(typeData.CrankTypeId, dVal);
                    }
                    parseResult = UnitFormatUtils.TryParse(RevitDocument.GetUnits(), SpecTypeId.ReinforcementLength, typeData.CrankOffset, out dVal, out error);
                    if (parseResult)
                    {
                        barType.SetCrankOffsetLength(typeData.CrankTypeId, dVal);
                    }
                    parseResult = UnitFormatUtils.TryParse(RevitDocument.GetUnits(), SpecTypeId.ReinforcementLength, typeData.Length, out dVal, out error);
                    if (parseResult)
                    {
                        barType.SetCrankLength(typeData.CrankTypeId, dVal);
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search that stops at the first element reporting an error and returns false
        /// through all its ancestors; it returns true only when no element in the tree has one.
        /// </summary>
        private static bool ValidateControls(DependencyObject obj)
        {
            // The dependency object is an ancestor of the control that did not pass validation, 
            // move the focus to this control and explain the error with a message box.
            if (Validation.GetHasError(obj))
            {
                var errors = Validation.GetErrors(obj);
                if (errors.Count > 0)
                {
                    // Only the first error of the element is shown, even if it has several.
                    var validationError = Validation.GetErrors(obj)[0];
                    if (validationError.ErrorContent != null)
                    {
                        var taskDialog = new TaskDialog(Properties.Resources.StringCrankErrorDialogTitle);
                        taskDialog.MainInstruction = validationError.ErrorContent.ToString();
                        // Keeps the resource title as it is, without the automatic title prefix.
                        taskDialog.TitleAutoPrefix = false;
                        taskDialog.Show();
                    }
                }

                var control = obj as Control;
                // Focus moves only if the element is a Control; other elements are left as they
                // are.
                control?.Focus();

                return false;
            }

            // Validate all the bindings on the children
            for (int i = 0; i != VisualTreeHelper.GetChildrenCount(obj); ++i)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (!ValidateControls(child))
                {
                    return false;
                }
            }

            return true;
        }

        protected override bool OnContextHelp()
        {
            // Opens this dialog's topic in the compiled help file when help is requested.
            var help = new ContextualHelp(ContextualHelpType.ChmFile, "HRebarSpliceUI_CrankType_Dialog");
            help.Launch();
            return true;
        }

        /// <summary>
        /// Rewrites a valid length in the document's standard length format; text that does not
        /// parse, or is negative, is left as typed so that binding validation can still report it.
        /// </summary>
        private void dimensionCrankTextBox_lostFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is TextBox tBox))
            {
                return;
            }

            double dVal = 0.0;
            string error = string.Empty;
            bool parseResult = UnitFormatUtils.TryParse(RevitDocument.GetUnits(), SpecTypeId.ReinforcementLength, tBox.Text, out dVal, out error);
            if (!parseResult)
            {
                return;
            }

            if (MathComparisonUtils.IsLessThan(dVal, 0.0))
            {
                return;
            }

            tBox.Text = ReinforcementUtils.FormatUnits(RevitDocument.GetUnits(), SpecTypeId.ReinforcementLength, dVal, true, true);
        }
    }
}
