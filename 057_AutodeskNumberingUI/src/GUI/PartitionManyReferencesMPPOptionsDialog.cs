/*
 * Shows a dialog listing, for several selected references, each one's numbering template,
 * partition and parameter name, and lets the user edit a template's numbering sequence from its
 * row. The constructor turns the supplied NumberedReferenceInfo items into ReferenceInfo rows in
 * SelectedReferenceInfos, which the list control shows. After each edit the rows are rebuilt from
 * Document and the stored Selection. If no selected references remain, ShouldBeRestarted is set
 * and the dialog closes itself.
 */
namespace Autodesk.NumberingUI.GUI
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.UI.Windows;
    using global::NumberingUI.Properties;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for PartitionManyReferencesMPPOptionsDialog.xaml
    /// </summary>
    public partial class PartitionManyReferencesMPPOptionsDialog : ChildWindow, INotifyPropertyChanged, IDialog
    {
        /// <summary>
        /// Handle of the owning main window; used to parent this window, to center it, and passed
        /// on to the sequence editor.
        /// </summary>
        private readonly IntPtr MainWindowHandle;

        /// <summary>
        /// References selected on entry; re-filtered after every edit so the rows follow the
        /// current document.
        /// </summary>
        private readonly IList<Reference> Selection;

        private readonly Document Document;

        private readonly UIApplication UIApplication;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string WindowTitle { get; private set; } = "";

        public string TemplateColumnCaption { get; private set; }

        public string PartitionColumnCaption { get; private set; }

        public string ParameterNameColumnCaption { get; private set; }

        public string NumberingSequenceColumnCaption { get; private set; }

        public string EditCaption { get; private set; }

        /// <summary>
        /// Set to true only when a refresh finds no references left, just before the dialog closes
        /// itself.
        /// </summary>
        public bool ShouldBeRestarted { get; set; }

        /// <summary>
        /// One collection instance that Update clears and refills, so the list control attached to
        /// it once in the constructor shows every refresh.
        /// </summary>
        public ObservableCollection<ReferenceInfo> SelectedReferenceInfos =
            new ObservableCollection<ReferenceInfo>();

        internal PartitionManyReferencesMPPOptionsDialog(
            Document document, UIApplication uIApplication,
            IntPtr mainWindowHandle,
            string title, IList<NumberedReferenceInfo> referenceInfos, IList<Reference> selection)
        {
            this.Document = document;
            this.UIApplication = uIApplication;

            WindowTitle = title;
            MainWindowHandle = mainWindowHandle;

            TemplateColumnCaption = Resource1.PartitionMPP_Template_Multi;
            PartitionColumnCaption = Resource1.PartitionMPP_Parition_Multi;
            ParameterNameColumnCaption = Resource1.PartitionMPP_Parameter;
            NumberingSequenceColumnCaption = Resource1.PartitionMPP_NumberingSequence_Multi;
            EditCaption = Resource1.PartitionMPP_Edit_Multi;

            Selection = selection;

            // Rows are built before InitializeComponent; this works because the collection already
            // exists from its field initializer.
            Update(referenceInfos);

            SetParent(mainWindowHandle);
            InitializeComponent();

            this.DataContext = this;
            this.SelectedReferencesList.DataContext = this;
            // WPF binding resolves properties, not fields, so the public field is handed to the
            // list directly as its ItemsSource.
            this.SelectedReferencesList.ItemsSource = SelectedReferenceInfos;
        }

        private void Update(IList<NumberedReferenceInfo> referenceInfos)
        {
            SelectedReferenceInfos.Clear();
            foreach (var info in referenceInfos)
            {
                ReferenceInfo referenceInfo = new ReferenceInfo();
                InternalDefinition def = InternalDefinition.GetParamDef(Document, info.NumberingParameterId);
                if (def != null)
                {
                    referenceInfo.ParameterName = def.Name;
                    // When the definition has no name but the parameter id matches a
                    // BuiltInParameter value, the enum member name is shown instead; if no
                    // definition is found the name stays unset.
                    if (string.IsNullOrEmpty(referenceInfo.ParameterName) &&
                        Enum.IsDefined(typeof(BuiltInParameter), (BuiltInParameter)info.NumberingParameterId.Value))
                    {
                        referenceInfo.ParameterName = Enum.GetName(typeof(BuiltInParameter), info.NumberingParameterId.Value);
                    }
                }

                referenceInfo.Partition = info.PartitionName;
                // An empty partition name is shown as the unassigned label from the resources.
                if (referenceInfo.Partition.Count() == 0)
                {
                    referenceInfo.Partition = Resource1.PartitionMPP_Unassigned;
                }

                referenceInfo.SchemaId = info.NumberingSchemaId;
                referenceInfo.Template = info.NumberingSchemaName;
                referenceInfo.Reference = info.GetReference();
                SelectedReferenceInfos.Add(referenceInfo);
            }

            // Refresh makes the default collection view re-evaluate any sorting or grouping
            // applied to the rows.
            CollectionViewSource.GetDefaultView(SelectedReferenceInfos).Refresh();
            OnPropertyChanged("SelectedReferenceInfos");
        }

        private void Update()
        {
            var referenceInfos = Utilities.GetFilteredReferencesInfos(Document, Selection);

            // Zero filtered references means nothing is left to show, so the dialog closes and
            // flags a restart instead of showing an empty list.
            if (referenceInfos.Count < 1)
            {
                // no references left
                ShouldBeRestarted = true;
                Close();
                return;
            }

            Update(referenceInfos);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            this.CenterOnWindow(MainWindowHandle);
        }

        private void numberingSequenceEdit_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's DataContext is the ReferenceInfo of its row; clicks from
            // anything else are ignored.
            var source = e.Source as Button;
            if (source == null) return;
            ReferenceInfo info = source.DataContext as ReferenceInfo;
            if (info == null) return;

            // Grouping the sequence editor's changes and assimilating them merges them into one
            // undo step named by the template update caption.
            using (TransactionGroup transGroup = new TransactionGroup(Document, Resource1.UpdateTemplateTransaction))
            {
                transGroup.Start();

                NumberSequenceDialog dialog = new NumberSequenceDialog(
                    MainWindowHandle,
                    UIApplication,
                    Document,
                    Document.GetElement(info.SchemaId) as NumberingSchema,
                        false
                    );
                dialog.ShowDialog();

                transGroup.Assimilate();
                transGroup.Dispose();
            }

            // Rows are re-read from the document after the edit; this can close the dialog if no
            // references remain.
            Update();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // Escape is routed through the OK handler, so it closes the dialog the same way OK
            // does.
            if (e.Key == Key.Escape)
            {
                okButton_Click(this, new RoutedEventArgs());
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
