/*
 * Lets the user choose which rules apply to each association, then records each choice on the
 * association as a rules-set id. The constructor builds one AssocItem per association, captioned
 * from a BIM 360 object parameter or a Revit element name, and holds one RuleItem per known rule.
 * Each RuleItem starts checked if the association's current rules set contains that rule, or if
 * its RulesSetId is negative. The checkbox handlers count associations that have no checked rule,
 * and OK is enabled only when that count is zero. OKButton_Click reuses a stored rules set with
 * the same rules, or adds a new one, and writes its id back.
 */
using Autodesk.CoordinationModelDB;
using Autodesk.LightboxUI.Properties;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using ds = System.Drawing;
using LightboxCore;
using LightboxCore.Model;
using LightboxCore.Repository;
using L = Autodesk.LightboxDB;

namespace Autodesk.LightboxUI
{
	/// <summary>
	/// Interaction logic for RulesDialog.xaml
	/// </summary>
	public partial class RulesDialog : Window
	{
        /// <summary>
        /// Copy of the passed associations. Index i here matches AssocList[i], and OKButton_Click
        /// writes the chosen RulesSetId back into these same objects.
        /// </summary>
        private List<Association> _assocs;
        /// <summary>
        /// Number of associations with no checked rule. It starts at the full count, so the
        /// checkbox handlers must bring it to zero before OK is enabled.
        /// </summary>
        private int _nAssocsNoRules;
        /// <summary>
        /// Lightbox project id of the active document, used again in OKButton_Click to reach the
        /// same rules-set repository.
        /// </summary>
        private string _strProjectId;

        /// <summary>
        /// Bound by the XAML through DataContext = this. It stays null if the rules manager, its
        /// rule list or the repository is missing.
        /// </summary>
        public ObservableCollection<AssocItem> AssocList
        {
            get;
            set;
        }

        public RulesDialog(UIApplication ownerApp, IEnumerable<Association> assocs, bool bFromLocal)
		{
			// Makes the Revit main window, or else this process's main window, the Win32 owner of
			// the dialog.
			var windowInteropHelper = new WindowInteropHelper(this)
			{
				Owner = null != ownerApp ? ownerApp.MainWindowHandle :
				Process.GetCurrentProcess().MainWindowHandle
			};

			// Initialize the window.
			InitializeComponent();
			// A negative Top triggers centring on Revit's main window. For example, extents 0 to
			// 1920 px at 96 dpi with Width 600 give Left = (0 + 1920 - 600) * 0.5 = 660.
			if (Top < 0)
			{
				Rectangle r = ownerApp?.MainWindowExtents;
				if (null != r)
				{
					// Extents are in screen pixels, so both edges are converted to
					// device-independent units before the window size is subtracted.
					Left = (Pixels2DIU(r.Left, true) + Pixels2DIU(r.Right, true) - Width) * 0.5;
					Top = (Pixels2DIU(r.Top, false) + Pixels2DIU(r.Bottom, false) - Height) * 0.5;
				}
				else
				{
					WindowStartupLocation = WindowStartupLocation.CenterScreen;
				}
			}

			// The minimize and maximize buttons can only be hidden once the native window handle
			// exists, hence SourceInitialized.
			SourceInitialized += RulesDialog_SourceInitialized;
            Closing += RulesDialog_WindowClosed;
			DataContext = this;
            // The count is taken before any checkbox event runs, since CheckBox_Checked lowers it
            // as rules become checked.
            _assocs = assocs.ToList();
            _nAssocsNoRules = _assocs.Count;

			Title = Properties.Resources.String_ApplicableRulesDialog_Title;
			TextBlockHeader.Text = Properties.Resources.String_ApplicableRulesDialog_Header;
            if (null != LightboxCore.Engine.RulesManager)
            {
                // Every rule id whose rule can be resolved becomes one shared RuleInfo, reused by
                // the rows of all associations.
                List<Guid> rules = LightboxCore.Engine.RulesManager.GetRulesIds();
                if (null != rules)
                {
                    var allRules = new ObservableCollection<RuleInfo>();
                    foreach (var r in rules)
                    {
                        var rule = LightboxCore.Engine.RulesManager.GetRuleById(r);
                        if (null != rule)
                        {
                            allRules.Add(new RuleInfo()
                            {
                                RuleId = r,
                                RuleName = rule.Name,
                                RuleDescription = rule.Description
                            });
                        }
                    }
                    // Null when there is no owner app; the caption lookups below then fall back to
                    // the default caption.
                    Document activeDoc = ownerApp?.ActiveUIDocument.Document;
                    // Only associations from local storage are resolved through the BIM 360
                    // external data server.
                    var BIM360Server = bFromLocal ? BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer() : null;
                    AssocList = new ObservableCollection<AssocItem>();
                    _strProjectId = L.RevitRepoStorageHelper.GetOrCreateLightboxProjectId(activeDoc);
                    var repository = LightboxCore.Engine.GetRulesSetRepository(_strProjectId);
                    if (null != repository)
                    {
                        // True while the current association has a negative RulesSetId. Every
                        // rule is then pre-checked for that association only.
                        var bApplyDefaultSelection = false;
                        // parse the associations list and extract DB IDs
                        for (int a = 0; a < _assocs.Count; a++)
                        {
                            var assoc = _assocs[a];
                            bApplyDefaultSelection = assoc.RulesSetId < 0;
                            // One-based position, so the third association gets the default
                            // caption "Elem3" and AutoIdx "Assoc3".
                            string strElemId = (a + 1).ToString();
                            string strCaption = "Elem" + strElemId;
                            // True here means the external object could not be found; it is
                            // inverted into AssocItem.IsValid below.
                            bool bIsValid = false;
                            if (bFromLocal)
                            {
                                var refId = assoc.ReferenceId;
                                var repositoryLocal = LightboxCore.Engine.GetReferencesRepository(_strProjectId);
                                if (null != repositoryLocal)
                                {
                                    LightboxCore.Model.Reference reference = repositoryLocal.FindById(refId);
                                    if (null != reference)
                                    {
                                        ElementId elementId = null;
                                        // Resolves the reference's project and lineage to an
                                        // external data type in the active document; elementId is
                                        // filled by reference.
                                        ExternalDataType externalDataType = ExternalDataTypeUtils.GetExternalDataTypeInstance(activeDoc, reference.ProjectId, reference.LineageId, ref elementId);

                                        if (null != BIM360Server && null != externalDataType)
                                        {
                                            // A negative key means the object no longer exists in
                                            // the external data, so the caption becomes the
                                            // deleted-element text.
                                            int key = BIM360Server.GetObjectKey(externalDataType, assoc.ExternalId);
                                            if (0 <= key)
                                            {
                                                IList<ExternalDataPropertyInfo> _properties = BIM360Server.GetObjectParameters(externalDataType, key);
                                                if (null != _properties && 0 < _properties.Count)
                                                {
                                                    // The caption is the value of the object's first
                                                    // parameter, used only when that value is non-empty.
                                                    ExternalDataPropertyInfo _property = _properties.First();
                                                    var name = BIM360Server.GetParameterValue(externalDataType, key, _property.CategoryName, _property.KeyName);
                                                    if (false == string.IsNullOrEmpty(name))
                                                    {
                                                        strCaption = name;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                strCaption = Properties.Resources.String_DeletedElement;
                                                bIsValid = true;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                ElementId elementId = new ElementId(-1);
                                // LocalId holds a Revit element id as text. Only ids that parse
                                // and are greater than InvalidElementId are looked up.
                                if (ElementId.TryParse(assoc.LocalId, out elementId))
                                {
                                    if (ElementId.InvalidElementId < elementId)
                                    {
                                        var elem = activeDoc?.GetElement(elementId);
                                        if (null != elem)
                                        {
                                            strCaption = elem.Name;
                                        }
                                    }
                                }
                            }

                            // IsValid ends up false only for an association whose external object
                            // is deleted.
                            var item = new AssocItem()
                            {
                                ElemName = strCaption,
                                AutoIdx = "Assoc" + strElemId,
                                RulesList = new ObservableCollection<RuleItem>(),
                                IsValid = !bIsValid
                            };
                            // A negative or unknown id gives no set. Rules are then unchecked
                            // unless the default selection applies.
                            var currentSet = repository.FindById(assoc.RulesSetId);
                            foreach (var r in allRules)
                            {
                                item.RulesList.Add(new RuleItem()
                                {
                                    Info = r,
                                    IsSelected = (bApplyDefaultSelection || (null != currentSet && currentSet.Rules.Contains(r.RuleId)))
                                });
                            }
                            AssocList.Add(item);
                        }
                    }
                }
            }

            TextBlockRuleDescription.Text = Properties.Resources.String_ApplicableRulesDialog_RuleDescription;
		}

		void RulesDialog_SourceInitialized(object sender, EventArgs e)
		{
			// Hide the minimize and maximize buttons
			WindowExtensions.HideMinimizeAndMaximizeButtons(this);
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult first lets the caller see true even if no rules set can be
			// stored.
			DialogResult = true;
            var ni = _assocs.Count;
            // The write-back relies on AssocList and _assocs being paired by index; with a count
            // mismatch nothing is written.
            if (AssocList.Count == ni)
            {
                var repository = LightboxCore.Engine.GetRulesSetRepository(_strProjectId);
                for (var i = 0; i < ni; i++)
                {
                    // Lazy query over the checked rows. FindRulesSetId and ToList both read the
                    // current selection.
                    var rulesCol = AssocList[i].RulesList.Where(u => u.IsSelected).Select(u => u.Info.RuleId);
                    // An existing set with the same rules is reused, so identical selections share
                    // one rules-set id.
                    var setId = repository.FindRulesSetId(rulesCol);
                    if (setId < 0)
                    {
                        var newSet = repository.Add(new RulesSet() { Rules = rulesCol.ToList() });
                        if (null != newSet)
                        {
                            setId = newSet.Id;
                        }
                    }
                    // A failed Add leaves setId negative, and the association keeps its previous
                    // RulesSetId.
                    if (setId > -1)
                    {
                        _assocs[i].RulesSetId = setId;
                    }
                }
            }
			Close();
		}

		/// <summary>
		/// Shows the description of the rule row the user selected.
		/// </summary>
		private void RulesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (sender is ListBox lb && lb.SelectedItem != null)
			{
                if (lb.SelectedItem is RuleItem item)
				{
					TextBlockRuleDescription.Text = item.Info.RuleDescription;
				}
            }
        }

        /// <summary>
        /// Puts the generic description text back when a row loses selection.
        /// </summary>
        private void ListBoxItem_Unselected(object sender, RoutedEventArgs e)
        {
            TextBlockRuleDescription.Text = Properties.Resources.String_ApplicableRulesDialog_RuleDescription;
        }

        void RulesDialog_WindowClosed(object sender, EventArgs e)
        {
			// Runs on Closing, so settings are saved whether the dialog ends through OK or is
			// otherwise closed.
			Properties.Settings.Default.Save();
        }

		private void HelpButton_Click(object sender, RoutedEventArgs e)
		{
			var help = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, Properties.Resources.String_HelpLink);
			help.Launch();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The parent of the rule row carries the owning AssocItem as its DataContext, so the
            // count is kept per association.
            if (sender is ListBoxItem lbItem && VisualTreeHelper.GetParent(lbItem) is FrameworkElement ctrl)
            {
                var item = ctrl.DataContext as AssocItem;
                item.SelectedRulesNo += 1;
                // The first checked rule moves this association out of the no-rules count. For
                // example, with 2 associations and one already done, the count goes from 1 to 0
                // and OK is enabled.
                if (1 == item.SelectedRulesNo)
                {
                    _nAssocsNoRules -= 1;
                }
                if (0 == _nAssocsNoRules)
                {
                    OKButton.IsEnabled = true;
                }
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is ListBoxItem lbItem && VisualTreeHelper.GetParent(lbItem) is FrameworkElement ctrl)
            {
                var item = ctrl.DataContext as AssocItem;
                item.SelectedRulesNo -= 1;
                // Dropping to zero checked rules puts the association back in the no-rules count
                // and disables OK at once.
                if (0 == item.SelectedRulesNo)
                {
                    _nAssocsNoRules += 1;
                    OKButton.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// After a click, keyboard focus goes to the selected row's RuleCheckBox from the row's
        /// data template.
        /// </summary>
        private void RulesListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBox lb && lb.SelectedIndex > -1)
            {
                if (lb.ItemContainerGenerator.ContainerFromIndex(lb.SelectedIndex) is ListBoxItem lbItem)
                {
                    var presenter = FindVisualChild<ContentPresenter>(lbItem);
                    if (null != presenter)
                    {
                        var contentTemplate = presenter.ContentTemplate;
                        if (null != contentTemplate)
                        {
                            if (contentTemplate.FindName("RuleCheckBox", presenter) is CheckBox ckBoxSelection)
                            {
                                ckBoxSelection.Focus();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of the requested
        /// type, or null if there is none.
        /// </summary>
        private childItem? FindVisualChild<childItem>(DependencyObject? obj) where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Every wheel event scrolls the outer ScrollViewer by one line, whatever its Delta size.
        /// Marking it handled keeps the inner list box from consuming the wheel.
        /// </summary>
        private void RulesListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (null != ScrollViewerRulesListBox)
            {
                if (e.Delta < 0)
                {
                    ScrollViewerRulesListBox.LineDown();
                }
                else
                {
                    ScrollViewerRulesListBox.LineUp();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Converts screen pixels to WPF device-independent units using the screen DPI for the
        /// given axis (X when dirXY is true). For example, 1920 px at 144 dpi gives 1920 * 96 / 144
        /// = 1280.
        /// </summary>
        private double Pixels2DIU(int pixels, bool dirXY)
		{
			double result = 0;
			using (ds.Graphics gc = ds.Graphics.FromHwnd(IntPtr.Zero))
			{
				double dpi = dirXY ? gc.DpiX : gc.DpiY;
				// Guards against a zero or near-zero DPI reading, which would otherwise divide by
				// zero.
				if (dpi < 1e-06)
				{
					dpi = 1.0;
				}
				result = pixels * 96 / dpi;
			}
			return result;
		}
	}
}
