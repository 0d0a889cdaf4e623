using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Documents;
using Autodesk.Revit.DB.Architecture;
using Autodesk.LinkTopography.Parser;


namespace SiteLinker
{
    // <summary>
    // Interaction logic for SiteConvertDlg.xaml
    // </summary>
    public partial class SiteConvertDlg : Window
    {
        /// <summary>
        /// Created to ensure Revit window is a parent of this window
        /// </summary>
        WindowInteropHelper m_windowHelper;

        /// <summary>
        /// contains the document
        /// </summary>
        public Document ActiveDocument;

        /// <summary>
        /// To check the checkbox and hide the save button if none of the checkbox is checked.
        /// </summary>
        int mCheckedSurfaceNum = 0;

        ///<summary>
        ///contains userSelected elements
        /// </summary>
        public List<Element> mselectedItems = new List<Element>();

        /// <summary>
        /// InitializeComponent must come first, because Initialize touches named controls such as
        /// mButtonSave.
        /// </summary>
        public SiteConvertDlg(Autodesk.Revit.DB.Document doc)
        {
            InitializeComponent();
            Initialize(doc);
        }

        /// <summary>
        /// Method to initialize the window parameters
        /// </summary>
        /// <param name="doc"></param>
        private void Initialize(Autodesk.Revit.DB.Document doc)
        {
            ActiveDocument = doc;

            m_windowHelper = new WindowInteropHelper(this);
            UIApplication uiApp = new UIApplication(doc.Application);
            // Revit's main window is made the owner, so the dialog stays above it and is centred
            // on it (CenterOwner).
            m_windowHelper.Owner = uiApp.MainWindowHandle;

            // keep the save button disabled at the first time a user opens the export site dialog
            mButtonSave.IsEnabled = false;
            LastClickedSiteView = null;
            LastClickedSiteName = string.Empty;
            mselectedItems.Clear();

            // Preview views created while browsing are committed to the document, so they are
            // removed on close whichever button ended the dialog.
            this.Closed += SiteConvertDlg_Closed;
        }

        /// <summary>
        /// Free resources when closing the window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SiteConvertDlg_Closed(object sender, EventArgs e)
        {
            LastClickedSiteView = null;
            // The preview control is disposed before the views it may display are deleted.
            DisposePreviewControl();

            using (Transaction convertFromSiteTransactionBeforeClose = new Transaction(ActiveDocument, SiteLinkerResources.ClearPreview))
            {
                // Each item's cached preview view is deleted in one transaction. Items that never
                // got a view are skipped.
                if (convertFromSiteTransactionBeforeClose.Start() == TransactionStatus.Started)
                {
                    // Remove the preview site views that were generated before close
                    foreach (ExportSiteListItemData listItem in this.mListViewOption.Items)
                    {
                        if (listItem != null && listItem.View != null)
                        {
                            ActiveDocument.Delete(listItem.View.Id);
                        }
                    }
                }
                convertFromSiteTransactionBeforeClose.Commit();
            }

            // The document reference is cleared after cleanup, so the dialog cannot touch the
            // model once closed.
            ActiveDocument = null;
            mCheckedSurfaceNum = 0;
        }

        /// <summary>
        /// Fill the list view with the site elements of the current document.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            List<Element> siteElements = SiteExportApp.GetSiteElementInCurrentDoc(ActiveDocument);
            foreach (Element siteElement in siteElements)
            {
                ExportSiteListItemData listItem = new ExportSiteListItemData();
                listItem.Id = siteElement.Id;

                string siteName = null;
                // The ROOM_NAME parameter supplies the displayed name. A missing, valueless or
                // empty value shows NotApplicable instead.
                Parameter nameParameter = siteElement.get_Parameter(BuiltInParameter.ROOM_NAME);
                if (nameParameter != null && nameParameter.HasValue)
                {
                    siteName = nameParameter.AsString();
                }
                if (string.IsNullOrEmpty(siteName))
                {
                    siteName = SiteLinkerResources.NotApplicable;
                }

                listItem.SiteName = siteName;
                // Every site starts unchecked, which matches the Save button being disabled at
                // start.
                listItem.Included = false;
                this.mListViewOption.Items.Add(listItem);
            }
        }

        /// <summary>
        /// enable or disable click of button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mListViewOptionCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null)
                return;

            // mCheckedSurfaceNum counts checked boxes. Save stays enabled only while it is above
            // zero, for example check two and uncheck one and Save stays enabled.
            if (checkBox.IsChecked == true)
            {
                mButtonSave.IsEnabled = true;
                mCheckedSurfaceNum++;
            }
            else
            {
                mCheckedSurfaceNum--;
                if (mCheckedSurfaceNum == 0)
                {
                    mButtonSave.IsEnabled = false;
                }
            }

            mButtonPreview.IsEnabled = true;
        }

        /// <summary>
        /// The checkbox will be checked when the staked checkbox is checked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null)
                return;

            foreach (ExportSiteListItemData listItem in this.mListViewOption.Items)
            {
                // The checkbox DataContext is bound to the item's Id, so the row is found by
                // element id. Selecting it raises SelectionChanged, which builds that site's
                // preview.
                if (listItem.Id == checkBox.DataContext as ElementId)
                {
                    listItem.Included = true;
                    this.mListViewOption.SelectedItem = listItem;
                }
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null)
                return;

            foreach (ExportSiteListItemData listItem in this.mListViewOption.Items)
            {
                if (listItem.Id == checkBox.DataContext as ElementId)
                {
                    listItem.Included = false;
                    this.mListViewOption.SelectedItem = listItem;
                }
            }
        }

        /// <summary>
        /// for saving of checkbox selection of list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mButtonSave_Click(object sender, RoutedEventArgs e)
        {
            foreach (ExportSiteListItemData listItem in this.mListViewOption.Items)
            {
                if (listItem.Included)
                {
                    // Only checked sites are collected. The caller reads mselectedItems after
                    // DialogResult is true.
                    mselectedItems.Add(ActiveDocument.GetElement(listItem.Id));
                }
            }

            // Setting DialogResult closes the window, which runs the Closed cleanup.
            DialogResult = true;
        }

        /// <summary>
        /// for cancel click of export window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Method invoked when the selected site in the list view changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mListViewOption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ExportSiteListItemData listItem = this.mListViewOption.SelectedItem as ExportSiteListItemData;
            if (listItem != null)
            {
                mButtonPreview.IsEnabled = true;
                if (listItem.View == null)
                {
                    // A preview view is created only once per item and then reused from
                    // listItem.View on later selections.
                    using (Transaction convertFromSiteTransactionBefore = new Transaction(ActiveDocument, SiteLinkerResources.CreatePreview))
                    {
                        if (convertFromSiteTransactionBefore.Start() == TransactionStatus.Started)
                        {
                            // Retrieve a 3D view family type
                            ViewFamilyType viewFamilyType = (from viewtype in new FilteredElementCollector(ActiveDocument).OfClass(typeof(ViewFamilyType))
                                                             let type = viewtype as ViewFamilyType
                                                             where type.ViewFamily == ViewFamily.ThreeDimensional
                                                             select type).First();
                            View3D tempView = View3D.CreateIsometric(ActiveDocument, viewFamilyType.Id);
                            if (tempView != null)
                            {
                                // The isolation is made permanent so that the preview view shows
                                // only this site element.
                                tempView.IsolateElementTemporary(listItem.Id);
                                tempView.ConvertTemporaryHideIsolateToPermanent();

                                convertFromSiteTransactionBefore.Commit();
                                // The view is cached only after a successful commit. A rolled-back
                                // transaction leaves View null, so the next selection tries again.
                                listItem.View = tempView;
                            }
                            else
                            {
                                convertFromSiteTransactionBefore.RollBack();
                            }
                        }
                    }
                }
                // The last clicked view and name are remembered, so turning preview on later can
                // show the current selection.
                LastClickedSiteView = listItem.View;
                LastClickedSiteName = listItem.SiteName;
                UpdatePreviewContent(LastClickedSiteView);
            }
        }

        private void mListViewOption_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // We cannot disable the mouse wheel entirely, but we can add this to make sure the  preview control does not get scrolled.
            // For background, please see Revit201 -> Revit 2014 upgrade notes for PreviewControl: Revit 2013, when you scroll the mouse wheel over the preview window,
            // whether the preview position changes depends on the current cursor position within the list and whether the list needs to scroll.
            // Revit 2014 - if you don't disable mouse wheel, people will still be able to scroll within the preview window using the mouse wheel
            e.Handled = true;
        }
        /// <summary>
        /// when preview button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mButtonPreview_Click(object sender, RoutedEventArgs e)
        {
            if (IsPreviewStatusOn)
            {
                TurnOffPreview();
            }
            else
            {
                TurnOnPreview();
            }
        }

        private void hyperlinkForCovertTopoHelp_Click(object sender, RoutedEventArgs e)
        {
            ContextualHelp helpLaunch = new ContextualHelp(ContextualHelpType.ContextId, "HID_FILE_TOPOSURFACE_CONVERT_TO_LINK ");
            if (helpLaunch != null)
            {
                helpLaunch.Launch();
            }
        }


        private View CurrentView
        {
            get;
            set;
        }

        private View LastClickedSiteView
        {
            get;
            set;
        }

        private View LastShownView
        {
            get;
            set;
        }

        private string LastClickedSiteName
        {
            get;
            set;
        }

        private bool IsPreviewStatusOn
        {
            get
            {
                return PreviewPanel.Visibility == Visibility.Visible;
            }
        }

        private void TurnOnPreview()
        {
            TogglePreview(true);
            // The update is queued rather than run now, so it happens after the newly visible
            // panel has been laid out.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                UpdatePreviewContent(LastClickedSiteView);
            }));
        }

        private void TurnOffPreview()
        {
            TogglePreview(false);
        }

        private void TogglePreview(bool turnOn)
        {
            var buttonContent = turnOn ? SiteLinkerResources.PreviewStatusOn : SiteLinkerResources.PreviewStatusOff;

            mButtonPreview.Content = buttonContent;
            IntPtr windowHandle = (new WindowInteropHelper(this)).Handle;

            if (turnOn && !IsPreviewStatusOn)
            {
                PreviewPanel.Visibility = Visibility.Visible;

                // UpdateLayout makes ActualWidth valid before the window is widened. The window
                // grows to the left by the panel width (300 plus an 8 right margin, so 308),
                // keeping the list where it was.
                PreviewPanel.UpdateLayout();

                mWindow.Left -= PreviewPanel.ActualWidth;
                mWindow.Width += PreviewPanel.ActualWidth;
                mWindow.MinWidth += PreviewPanel.ActualWidth;
            }
            else if (!turnOn && IsPreviewStatusOn)
            {
                // The width is read before collapsing, because a collapsed panel reports an
                // ActualWidth of 0.
                double widthChange = PreviewPanel.ActualWidth;
                PreviewPanel.Visibility = Visibility.Collapsed;

                mWindow.Left += widthChange;
                mWindow.MinWidth -= widthChange;
                mWindow.Width -= widthChange;
            }
        }

        private void TurnOffPreviewUI()
        {
            SetPreviewHintText(SiteLinkerResources.Label_NoPreview);

            mWindowsFormsHost.Visibility = Visibility.Hidden;
            mLabelNoPreviewHint.Visibility = Visibility.Visible;
            mImageNoPreview.Visibility = Visibility.Visible;
            mRectangleNoPreview.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Method invoked after a view is selected in the view list view.
        /// </summary>
        /// <param name="previewName"></param>
        private void TurnOnPreviewUI(string previewName)
        {
            SetPreviewHintText(String.Format(SiteLinkerResources.Label_PreviewTemplate, previewName));

            mWindowsFormsHost.Visibility = Visibility.Visible;
            mLabelNoPreviewHint.Visibility = Visibility.Hidden;
            mImageNoPreview.Visibility = Visibility.Hidden;
            mRectangleNoPreview.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Update the content of the preview pane while avoiding reentrancy. If the preview pane is
        /// not currently displayed, then do nothing.
        /// </summary>
        /// <param name="view"></param>
        private void UpdatePreviewContent(View view)
        {
            if (view == null)
            {
                DisposePreviewControl();

                TurnOffPreviewUI();

                CurrentView = view;

                return;
            }

            bool forceUpdate = false;
            // The view was recorded while preview was off but never shown, so it is rebuilt even
            // though it equals CurrentView.
            if (view == CurrentView && LastShownView != CurrentView)
            {
                forceUpdate = true;
            }

            // Only printable views are previewed. CurrentView is updated even while the preview is
            // hidden, which is why forceUpdate exists.
            if (view.CanBePrinted && (CurrentView != view || forceUpdate))
            {
                if (IsPreviewStatusOn)
                {
                    DisposePreviewControl();

                    // The old control is disposed and detached before the new one is attached, so
                    // the host never holds a disposed child.
                    mPreviewContent.Child = null;
                    PreviewControl previewControl = new PreviewControl(ActiveDocument, view.Id);
                    try
                    {
                        previewControl.UIView.ZoomToFit();
                    }
                    catch (Exception)
                    { /* 
                       this function can cause null ref exception within revit if the zoom fit cannot succeed;
                       the preview is still fine, so we can safely ignore any such exception here. 
                      */ }

                    mPreviewContent.Visible = true;
                    mPreviewContent.Child = previewControl;

                    // Records what is actually on screen, as opposed to CurrentView, which only
                    // tracks selection.
                    LastShownView = view;

                    TurnOnPreviewUI(LastClickedSiteName);
                }
                CurrentView = view;
            }
        }

        private void SetPreviewHintText(string previewHint)
        {
            mLabelPreviewHint.Text = previewHint;
            // The tooltip repeats the hint in wrapping form, because the label itself trims with
            // an ellipsis.
            TextBlock toolTip = new TextBlock();
            toolTip.Text = previewHint;
            toolTip.TextWrapping = TextWrapping.Wrap;
            mLabelPreviewHint.ToolTip = toolTip;
        }

        /// <summary>
        /// In order for previewing to work correctly, we need to make sure that the prior preview
        /// control is disposed, then set the child control to null, that way we avoid any old data
        /// being passed to WinForms or Revit, plus we help Garbage Collection
        /// </summary>
        private void DisposePreviewControl()
        {
            PreviewControl tempPreviewControl = mPreviewContent.Child as PreviewControl;
            if (tempPreviewControl != null)
            {
                mPreviewContent.Visible = false;
                tempPreviewControl.Visibility = Visibility.Hidden;

                tempPreviewControl.Dispose();
            }
        }
    } // partial class.
} // SiteLinker
