/*
 * Modal dialog that shows and edits the document-wide cut-void stability setting of toposolids.
 * The constructor reads the current setting into a MaxStabilityFactorData object, which serves as
 * the data context for the checkbox and the OK button. It then wires the button, checkbox and
 * help-link handlers. OK writes the model's value back to the document in a named transaction and
 * closes with DialogResult true. Cancel closes with false and changes nothing. Each checkbox click
 * also reports the model's value through ADPDataCollector.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;
using Autodesk.SiteUI.ADP;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.SiteUI.UI
{
    /// <summary>
    /// Dialog for setting Boolean perturbation for Toposolids
    /// </summary>
    public partial class BooleanPerturbationSetting : ChildWindow
    {
        /// <summary>
        /// State shared by the checkbox and the OK handler. OkButtonClick reads its value from this
        /// object, not from the checkbox control.
        /// </summary>
        private MaxStabilityFactorData m_maxFactorData = new MaxStabilityFactorData();

        private Document m_document;
        private readonly UIApplication m_uiApplication;
        private readonly System.IntPtr m_mainWindowHandle;

        #region Class Implementation
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="app">Main UIApplication for Revit.</param>
        /// <param name = "document">Document of the Toposolid</param>
        public BooleanPerturbationSetting(UIApplication app, Document document)
        {
            m_mainWindowHandle = app.MainWindowHandle;
            SetParent(app.MainWindowHandle);

            m_document = document;
            m_uiApplication = app;
            InitializeComponent();

            // Seeds the model from the document so the dialog opens showing the current setting.
            m_maxFactorData.IsChecked = Toposolid.IsCutVoidStabilityEnabled(m_document);
            isMaxFactorEnablecheckBox.DataContext = m_maxFactorData;
            isMaxFactorEnablecheckBox.IsChecked = m_maxFactorData.IsChecked;
            isMaxFactorEnablecheckBox.Click += OnCheckEnableMaxFactor;
            okButton.DataContext = m_maxFactorData;
            okButton.Click += OkButtonClick;
            cancelButton.Click += CancelButtonClick;
            booleanPerturbationFactorHelper.Click += OnHelpHyperLink;
        }

        /// <summary>
        /// Event handler for OK Button.
        /// </summary>
        /// <param name="sender">Sender of Event.</param>
        /// <param name="e">RoutedEventArgs for event.</param>
        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // Both branches write the setting, so OK commits a transaction even when the value is
            // unchanged. Revit requires an open transaction for SetCutVoidStability to modify the
            // document.
            if (m_maxFactorData.IsChecked)
            {
                Transaction trans = new Transaction(m_document, global::SiteUI.Properties.Resources1.StringTransaction);
                trans.Start();
                Toposolid.SetCutVoidStability(m_document, true);
                trans.Commit();
            }
            else if (!m_maxFactorData.IsChecked)
            {
                Transaction trans = new Transaction(m_document, global::SiteUI.Properties.Resources1.StringTransaction);
                trans.Start();
                Toposolid.SetCutVoidStability(m_document, false);
                trans.Commit();
            }

            // DialogResult true tells the caller of ShowDialog that the change was accepted.
            GetWindow(this).DialogResult = true;
            GetWindow(this).Close();
        }

        /// <summary>
        /// Event handler for Cancel Button.
        /// </summary>
        /// <param name="sender">Sender of Event.</param>
        /// <param name="e">RoutedEventArgs for event.</param>
        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            // DialogResult false marks the dialog as dismissed without writing anything to the
            // document.
            GetWindow(this).DialogResult = false;
            GetWindow(this).Close();
        }

        /// <summary>
        /// Called when the help hyperlink is clicked
        /// </summary>
        private void OnHelpHyperLink(object sender, RoutedEventArgs e)
        {
            // Opens Revit's contextual help for the topic with context id
            // HID_BOOLEAN_PERTURBATION_HELP.
            ContextualHelp contextualHelp = new ContextualHelp(ContextualHelpType.ContextId, "HID_BOOLEAN_PERTURBATION_HELP");
            contextualHelp.Launch();
        }

        /// <summary>
        /// Sends one waypoint event per click, carrying IsChecked as "True" or "False" under a
        /// single attribute key. Nothing is sent if ADPDataCollector was never given the
        /// application.
        /// </summary>
        private void OnCheckEnableMaxFactor(object sender, RoutedEventArgs e)
        {
            Dictionary<string, string> dataChunk = new Dictionary<string, string>
                        {
                            {"Rvt.SiteUI.BooleanPerturbation.MaxFactorCheckBox",
                            m_maxFactorData.IsChecked.ToString()}
                        };

            Autodesk.SiteUI.ADP.ADPDataCollector.Instance.collectADPData(ADPDataCollector.s_booleanPerturbationWaypoint, dataChunk);

        }
        #endregion
    }
}
