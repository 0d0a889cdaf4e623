/*
 * Shows the numbering template and partition of a single selected reference and lets the user edit
 * that template's numbering sequence. The constructor copies the template name, partition name and
 * schema id from the supplied info. The edit handler opens the sequence editor for SchemaId, then
 * Update re-reads the filtered references for the stored Selection. If that no longer yields
 * exactly one reference, ShouldBeRestarted is set and the dialog closes.
 */
namespace Autodesk.NumberingUI.GUI
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.UI.Windows;
    using global::NumberingUI.Properties;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Interaction logic for PartitionOneReferenceMPPOptionsDialog.xaml
    /// </summary>
    public partial class PartitionOneReferenceMPPOptionsDialog : ChildWindow, INotifyPropertyChanged, IDialog
    {
        private readonly IntPtr MainWindowHandle;

        private readonly IList<Reference> Selection;

        private readonly Document Document;

        private readonly UIApplication UIApplication;

        /// <summary>
        /// Id of the numbering schema being edited; refreshed by Update and used by the edit
        /// handler to look up the element.
        /// </summary>
        private ElementId SchemaId;

        public bool ShouldBeRestarted { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string WindowTitle { get; private set; } = "";

        public string TemplateCaption { get; private set; } = "";

        public string PartitionCaption { get; private set; } = "";

        public string NumberingSequenceCaption { get; private set; } = "";

        public string EditCaption { get; private set; } = "";

        public string OKCaption { get; private set; } = "";

        public string TemplateName { get; private set; } = "";

        public string PartitionName { get; private set; } = "";

        internal PartitionOneReferenceMPPOptionsDialog(
            Document document, UIApplication uIApplication,
            IntPtr mainWindowHandle,
            string title, NumberedReferenceInfo referenceInfo, IList<Reference> selection)
        {
            WindowTitle = title;
            MainWindowHandle = mainWindowHandle;

            SetParent(mainWindowHandle);
            // The captions are assigned after InitializeComponent, so the bindings pick them up
            // only through the change notification at the end of the constructor.
            InitializeComponent();

            this.DataContext = this;
            TemplateCaption = Resource1.PartitionMPP_Template;
            PartitionCaption = Resource1.PartitionMPP_Parition;
            NumberingSequenceCaption = Resource1.PartitionMPP_NumberingSequence;
            EditCaption = Resource1.PartitionMPP_Edit;
            OKCaption = Resource1.PartitionMPP_Ok;

            
            Selection = selection;
            Document = document;
            UIApplication = uIApplication;
            TemplateName = referenceInfo.NumberingSchemaName;
            PartitionName = referenceInfo.PartitionName;
            SchemaId = referenceInfo.NumberingSchemaId;
            // An empty property name tells WPF that every property changed, refreshing all
            // bindings at once.
            OnPropertyChanged(string.Empty);
        }

        private void Update()
        {
           var referenceInfos = Utilities.GetFilteredReferencesInfos(Document, Selection);

            // Both zero and several references close the dialog; for example, if two filtered
            // references come back, this single-reference view no longer fits and
            // ShouldBeRestarted is set.
            if (referenceInfos.Count != 1)
            {
                ShouldBeRestarted = true;
                Close();
                return;
            }

            TemplateName = referenceInfos.First().NumberingSchemaName;
            PartitionName = referenceInfos.First().PartitionName;
            // SchemaId gets no change notification because it is a private field and is not bound.
            SchemaId = referenceInfos.First().NumberingSchemaId;
            OnPropertyChanged("TemplateName");
            OnPropertyChanged("PartitionName");
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            this.CenterOnWindow(MainWindowHandle);
        }

        private void numberingSequenceEdit_Click(object sender, RoutedEventArgs e)
        {
            // The editor's changes are assimilated into one undo step named by the template update
            // caption.
            using (TransactionGroup transGroup = new TransactionGroup(Document, Resource1.UpdateTemplateTransaction))
            {
                transGroup.Start();

                NumberSequenceDialog dialog = new NumberSequenceDialog(
                    MainWindowHandle,
                    UIApplication,
                    Document,
                    Document.GetElement(SchemaId) as NumberingSchema,
                        false
                    );
                dialog.ShowDialog();

                transGroup.Assimilate();
                transGroup.Dispose();
            }

            // Re-reading after the edit keeps the shown template and partition names in step with
            // the document.
            Update();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
