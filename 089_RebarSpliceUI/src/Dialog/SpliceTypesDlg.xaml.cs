/*
 * Shows and edits the lap and stagger lengths of one rebar bar type, per splice type, in a WPF
 * child window parented to Revit's main window and bound to a SpliceTypesViewModel. OK and Enter
 * both walk the visual tree for binding validation errors. When none is found, they write every
 * filtered row back to the bar type in one transaction. OK then closes, while Enter leaves the
 * window open. Cancel closes without saving, and lap or stagger boxes are reformatted in document
 * units when they lose focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.WPFFramework;
using Autodesk.UI.Windows;

namespace RebarSpliceUI.Dialog
{
    /// <summary>
    /// Interaction logic for SpliceTypesDlg.xaml
    /// </summary>
    public partial class SpliceTypesDlg : ChildWindow
    {
        /// <summary>
        /// Supplies the units for formatting, parsing and the save transaction; it is assigned in
        /// the constructor before any handler can run.
        /// </summary>
        public Document RevitDocument { get; set; }

        public SpliceTypesDlg(SpliceTypesViewModel viewModel, Document document, RebarBarType barType)
        {
            InitializeComponent();
            RevitDocument = document;
            UIApplication app = new UIApplication(RevitDocument.Application);
            // Passing Revit's main window handle makes that window the parent of this dialog.
            SetParent(app.MainWindowHandle);
            textBoxBarType.Text = barType.Name;
            textBoxBarTypeDiameter.Text = ReinforcementUtils.FormatUnits(RevitDocument.GetUnits(),
                        SpecTypeId.BarDiameter, barType.BarNominalDiameter, true, true);
            DataContext = viewModel;
            // PreviewKeyDown tunnels down from the window, so Enter is seen even while a grid cell
            // has focus.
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
            // This handler takes no action for Escape.
            if (e.Key == Key.Escape)
            {
                return;
            }
            if (e.Key == Key.Enter)
            {
                // Enter validates and saves while the window stays open, so each press commits a
                // separate transaction.
                if (ValidateControls(this))
                {
                    saveSpliceTypes();
                }
            }
        }

        private void OnOK()
        {
            // Nothing is saved when validation fails; the dialog stays open with focus on the
            // failing control.
            if (ValidateControls(this))
            {
                saveSpliceTypes();
                Close();
            }
        }

        private void saveSpliceTypes()
        {
            // All rows are written in one transaction named from resources, which makes them a
            // single undo step. If a setter throws, the using block disposes the uncommitted
            // transaction and its changes are rolled back.
            using (Transaction t = new Transaction(RevitDocument, Properties.Resources.StringSetSpliceTypeDataTransaction))
            {
                t.Start();
                RebarSpliceUtils.DisableShowButtonForErrors(t);

                SpliceTypesViewModel viewModel = DataContext as SpliceTypesViewModel;
                RebarBarType barType = viewModel.BarType;
                // Only rows in the filtered collection are saved; rows hidden by the search text
                // keep their stored values.
                foreach (SpliceTypeData typeData in viewModel.FilteredSpliceTypeData)
                {
                    // The auto flag is written first. A manual lap is written only when auto is
                    // off and its text parses, so unreadable text keeps the stored length.
                    barType.SetAutoCalculatedLapLength(typeData.SpliceTypeId, typeData.LapIsAutoCalculation);
                    if (!typeData.LapIsAutoCalculation)
                    {
                        double dVal = 0.0;
                        string error = "";
                        bool parseResult = UnitFormatUtils.TryParse(RevitDocument.GetUnits(),
                            SpecTypeId.ReinforcementLength, typeData.LapLength, out dVal, out error);
                        if (parseResult)
                        {
                            barType.SetLapLength(typeData.SpliceTypeId, dVal);
                        }
                    }

                    // Stagger is handled the same way, independently of the lap.
                    barType.SetAutoCalculatedStaggerLength(typeData.SpliceTypeId, typeData.StaggerIsAutoCalculation);
                    if (!typeData.StaggerIsAutoCalculation)
                    {
                        double dVal = 0.0;
                        string error = "";
                        bool parseResult = UnitFormatUtils.TryParse(RevitDocument.GetUnits(),
                            SpecTypeId.ReinforcementLength, typeData.StaggerLength, out dVal, out error);
                        if (parseResult)
                        {
                            barType.SetStaggerLength(typeData.SpliceTypeId, dVal);
                        }

                    }
                }

                // Committing is what makes the new values part of the document.
                t.Commit();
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
                        var taskDialog = new TaskDialog(Properties.Resources.StringSpliceErrorDialogTitle);
                        taskDialog.MainInstruction = validationError.ErrorContent.ToString();
                        taskDialog.TitleAutoPrefix = false;
                        taskDialog.Show();
                    }
                }

                var control = obj as Control;
                // Focus moves only if the element is a Control.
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
            var help = new ContextualHelp(ContextualHelpType.ChmFile, "HRebarSpliceUI_SpliceType_Dialog");
            help.Launch();
            return true;
        }

        /// <summary>
        /// Rewrites a valid lap or stagger length in the document's standard length format; text
        /// that does not parse, or is negative, is left as typed so that binding validation can
        /// still report it.
        /// </summary>
        private void lapOrStaggerLengthTextBox_lostFocus(object sender, RoutedEventArgs e)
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
