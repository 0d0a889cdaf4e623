/*
 * Shows a dialog for choosing a saved pressure loss report format, choosing which section fields
 * the report shows and in what order, and writing the report to an HTML or CSV file. The
 * constructor loads formats from the shared data manager singleton into the combo box, selects the
 * last used one or else the first, and binds the dialog's DataContext to the loaded settings
 * object. Two list boxes hold field names: available fields and report fields. Routed commands
 * move names between the lists and reorder the report list, and ReadFieldsData copies the list
 * state back into the settings before a format is saved or a report is generated. Choosing another
 * format replaces the settings object and rebuilds both lists, so list edits that were not saved
 * are dropped. When a report is written, the dialog closes, the settings are recorded as last
 * used, and the file can be opened on a separate thread.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using UserInterfaceUtility.Framework.Processes;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB;
using UserInterfaceUtility.Controller;
using Autodesk.UI.Windows;

namespace PressureLossReport
{
	public partial class ReportSettingsDialog : ChildWindow
	{
		/// <summary>
		/// The four routed commands are static, so every instance of the dialog shares them; each
		/// window attaches its own handlers in InitializeCommands.
		/// </summary>
		private static RoutedCommand mAddFieldCommand = new RoutedCommand("Add Field", typeof(ReportSettingsDialog));
		public static RoutedCommand AddFieldCommand
		{
			get { return mAddFieldCommand; }
		}
		private static RoutedCommand mRemoveFieldCommand = new RoutedCommand("Remove Field", typeof(ReportSettingsDialog));
		public static RoutedCommand RemoveFieldCommand
		{
			get { return mRemoveFieldCommand; }
		}
		private static RoutedCommand mMoveItemUpCommand = new RoutedCommand("Move Item Up", typeof(ReportSettingsDialog));
		public static RoutedCommand MoveItemUpCommand
		{
			get { return mMoveItemUpCommand; }
		}
		private static RoutedCommand mMoveItemDownCommand = new RoutedCommand("Move Item Down", typeof(ReportSettingsDialog));
		public static RoutedCommand MoveItemDownCommand
		{
			get { return mMoveItemDownCommand; }
		}
		private DataGenerator generator = null;
		private PressureLossReportData settings = null;
		/// <summary>
		/// InitializeComponent must run first so the named controls exist, and DataContext is
		/// assigned last so bindings see the settings that LoadDialogData loaded. The fittings
		/// button is enabled only when some section of the helper's systems contains a fitting.
		/// </summary>
		public ReportSettingsDialog(IntPtr parentWnd)
		{
			InitializeComponent();
			InitializeCommands();
			LoadDialogData();
			//if no fittings selected system, do not enable the fittings settings button
			if (!HasFittingsInSystem())
				buttonFittingSettings.IsEnabled = false;
			else
			{
				if (!buttonFittingSettings.IsEnabled)
					buttonFittingSettings.IsEnabled = true;
			}
			SetParent(parentWnd);
			this.DataContext = settings;
		}
		/// <summary>
		/// Each command gets an Executed and a CanExecute handler on this window; the CanExecute
		/// handlers run again whenever OnListSelectionChanged asks WPF to requery.
		/// </summary>
		protected void InitializeCommands()
		{
			// AddFieldCmd
			CommandBinding addInputCmdBinding = new CommandBinding(AddFieldCommand,
				AddFieldCmdExecuted,
				AddFieldCmdCanExecute);
			this.CommandBindings.Add(addInputCmdBinding);

            // RemoveFieldCmd
            CommandBinding removeInputCmdBinding = new CommandBinding(RemoveFieldCommand,
				RemoveFieldCmdExecuted,
				RemoveFieldCmdCanExecute);
			this.CommandBindings.Add(removeInputCmdBinding);

            // MoveItemUpCmd
            CommandBinding moveItemUpCmdBinding = new CommandBinding(MoveItemUpCommand,
				MoveItemUpCmdExecuted,
				MoveItemUpCmdCanExecute);
			this.CommandBindings.Add(moveItemUpCmdBinding);

            // MoveItemDownCmd
            CommandBinding moveItemDownCmdBinding = new CommandBinding(MoveItemDownCommand,
				MoveItemDownCmdExecuted,
				MoveItemDownCmdCanExecute);
			this.CommandBindings.Add(moveItemDownCmdBinding);
		}
        protected override bool OnContextHelp()
        {
			PressureLossReportHelper.launchHelp(false);
			return true;
        }
		/// <summary>
		/// The format whose name matches the last used data is not listed under its own name; name
		/// takes the last used report name instead, and that name is added only when it is the sole
		/// format. For example, with formats X, L, Y, where L is the last used data and the last
		/// used report name is "Y", the combo holds X and Y and selects Y at index 1.
		/// </summary>
		private void LoadDialogData()
		{
			PressureLossReportHelper help = PressureLossReportHelper.instance;
			PressureLossReportDataManager pMgr = PressureLossReportDataManager.Instance;
			PressureLossReportFormats formats = pMgr.getAllFormats(true);

			if (formats != null && formats.Count > 0)
			{
				//if there are more than one format that can be selected that means that user had some settings in this format before,
				//so make that one selected
				PressureLossReportData lastUsedData = pMgr.getLastUsedReportData();
				string name = "";
				foreach (PressureLossReportData data in formats)
				{
					if (lastUsedData != null && lastUsedData.Name == data.Name)
					{
						name = pMgr.getLastUsedReportName();
                        if (formats.Count == 1)
                        {
                            comboBoxFormat.Items.Add(name);
                        }
                    }
					else
						comboBoxFormat.Items.Add(data.Name);
				}

				// If the last used report name is empty or not in the combo, the first entry is
				// selected.
				if (name.Length > 0 && comboBoxFormat.Items.IndexOf(name) > -1)
					comboBoxFormat.SelectedIndex = comboBoxFormat.Items.IndexOf(name);
				else
					comboBoxFormat.SelectedIndex = 0;

				// ResetSettings then fills any field list of the loaded format that came back null
				// or empty.
				settings = pMgr.getData(comboBoxFormat.SelectedItem.ToString());
				ResetSettings();
			}

			// When there are no formats or getData returned null, a default format is built, saved
			// under the default name and added to the combo box.
			if (settings == null)
			{
				settings = new PressureLossReportData();
				generateDefaultFormatData();
				settings.Name = ReportResource.formatDefaultName;
				pMgr.save(settings);
				this.comboBoxFormat.Items.Add(settings.Name);
				comboBoxFormat.SelectedIndex = 0;
			}

			LoadFieldsData(settings);

			if (help.Domain == ReportResource.pipeDomain)
				this.Title = ReportResource.pipeSettingsDlgTitle;
			else //air system
				this.Title = ReportResource.ductSettingsDlgTitle;

			//Display of pump set info is only available for Pipe Systems.
			if (help.Domain == ReportResource.pipeDomain)
				checkBoxDisplayPumpSetInfo.IsEnabled = true;
			else //air system
			{
				//disable control
				checkBoxDisplayPumpSetInfo.IsEnabled = false;
				// Collapsed removes the checkbox from the layout, and the flag is forced off so a
				// duct report never shows pump set info, even when the saved format had it on.
				checkBoxDisplayPumpSetInfo.Visibility = Visibility.Collapsed;
				settings.DisplayPumpSetInfo = false;
			}
		}
		/// <summary>
		/// Checks every section of every sorted system and returns true at the first section
		/// holding a fitting; getSectionElements fills only the fittings list here because the
		/// other outputs are passed null. Returns false when the helper is null, there are no
		/// systems or no section has a fitting.
		/// </summary>
		private bool HasFittingsInSystem()
		{
			PressureLossReportHelper help = PressureLossReportHelper.instance;
			if (help == null)
				return false;

			//if any sub-main section has fittings
			List<MEPSystem> systems = help.getSortedSystems();
			if (systems == null || systems.Count < 1)
				return false;

			foreach (MEPSystem mepSystem in systems)
			{
				List<MEPSection> sections = new List<MEPSection>();
				MEPSystemInfo.getSectionsFromSystem(mepSystem, sections);
				foreach (MEPSection section in sections)
				{
					List<FamilyInstance> fittings = new List<FamilyInstance>();
					SectionsInfo.getSectionElements(section, null, fittings, null, null);
					//if there are fittings in this section
					if (fittings.Count > 0)
						return true;
				}
			}

			return false;
		}
		/// <summary>
		/// Only lists that are null or empty are regenerated, so field lists already stored with
		/// the format are kept.
		/// </summary>
		private void ResetSettings()
		{
			if (settings == null)
				settings = new PressureLossReportData();

			if (settings.AvailableFields == null || settings.AvailableFields.Count < 1)
				SectionsInfo.generateSectionFields(settings);

			if (settings.StraightSegFields == null || settings.StraightSegFields.Count < 1)
				SegmentsInfo.generateSegmentFields(settings);

			if (settings.FittingFields == null || settings.FittingFields.Count < 1)
				FittingsInfo.generateFittingFields(settings);
		}
		/// <summary>
		/// The new format takes the helper's domain, turns on every display option and then gets
		/// its available field list from the helper.
		/// </summary>
		private void generateDefaultFormatData()
		{
			if (settings == null)
				settings = new PressureLossReportData();

			PressureLossReportHelper help = PressureLossReportHelper.instance;

			settings.Domain = help.Domain;
			settings.DisplayCriticalPath = true;
			settings.DisplayDetailInfoForStraightSeg = true;
			settings.DisplayFittingLCSum = true;
			settings.DisplaySysInfo = true;
			settings.DisplayPumpSetInfo = true;
			settings.OpenAfterCreated = true;
			help.generateAviliableFields(settings);
		}
		/// <summary>
		/// Only fields marked Display are shown. Selected fields are ordered by DisplayOrder, and a
		/// field whose order is already taken gets a key from 1000 upward so it comes after the
		/// others. For example, A (order 0), B (order 0) and C (order 2) give keys 0, 1000 and 2,
		/// so the list shows A, C, B.
		/// </summary>
		private void LoadFieldsData(PressureLossReportData data)
		{
			listBoxAvailableFields.Items.Clear();
			listBoxReportFields.Items.Clear();

			//Sort selection list when loading
			SortedDictionary<int, string> ListSelected = new SortedDictionary<int, string>();
			int index = 1000;
			foreach (PressureLossParameter pa in data.AvailableFields)
			{
				if (pa.Display)
				{
					//if the field is already in the selected list
					if (pa.Selected)
					{
						if (!ListSelected.ContainsKey(pa.DisplayOrder))
						{
							ListSelected.Add(pa.DisplayOrder, pa.Name);
						}
						else
						{
							ListSelected.Add(index++, pa.Name);
						}
					}
					else //else put it in the available list
						listBoxAvailableFields.Items.Add(pa.Name);
				}
			}

			foreach (KeyValuePair<int, string> pair in ListSelected)
			{
				listBoxReportFields.Items.Add(pair.Value);
			}

			// A SortDescription with an empty property name sorts the items themselves, so the
			// available list shows the name strings in ascending order.
			listBoxAvailableFields.Items.SortDescriptions.Add(new SortDescription("", ListSortDirection.Ascending));

			if (listBoxAvailableFields.Items.Count > 0)
				listBoxAvailableFields.SelectedIndex = 0;
		}
		/// <summary>
		/// A field found in the report list is marked selected, and its DisplayOrder becomes its
		/// zero-based position in that list. A field that is hidden but selected keeps both values.
		/// </summary>
		private void ReadFieldsData()
		{
			foreach (var pa in settings.AvailableFields)
			{
				if (listBoxReportFields.Items.Contains(pa.Name))
				{
					pa.Selected = true;
					pa.DisplayOrder = listBoxReportFields.Items.IndexOf(pa.Name);
				}
				else
				{
					//only update for dispaly fields, why?
					//because we keep the settings of some fields. These fields are either not applicable
					//or not displayed, we don't want to change settings in such cases
					//if any other field setting needs to be kept, add a new condition here
					if (pa.Display || pa.Selected == false)
					{
						pa.Selected = false;
						pa.DisplayOrder = -1;
					}
				}
			}
		}
		
		/// <summary>
		/// Runs on the thread started by OnGenerateReportClicked. The catch turns a failure to open
		/// the file into a warning, so the exception does not go unhandled on that thread, which
		/// would end the process.
		/// </summary>
		private void doWork(object fileName)
		{
			try
			{
				ProcessUtils.ProcessStart(fileName.ToString(), null, true, true);
			}
			catch (Exception)
			{
				UIHelperFunctions.ShowMsgWarning(ReportResource.CanotOpen, ReportResource.warningTitle);
			}
		}

		/// <summary>
		/// DialogResult is set before Close so the caller of ShowDialog gets the result.
		/// </summary>
		private void dismissDialog(bool bResult)
		{
			this.DialogResult = bResult;
			this.Close();
		}
		
		/// <summary>
		/// The target's selection is cleared first so that only the moved items end up selected
		/// there. Removal happens in a second loop because removing items from the source while
		/// enumerating its SelectedItems would change the collection being enumerated.
		/// </summary>
		private void addRemoveFields(ListBox listBoxToRemove, ListBox listBoxToAdd)
		{
			List<object> remItemsSelected = new List<object>();
			listBoxToAdd.SelectedItems.Clear();

			foreach (object item in listBoxToRemove.SelectedItems)
			{
				listBoxToAdd.Items.Add(item);
				listBoxToAdd.SelectedItems.Add(item);
				remItemsSelected.Add(item);
			}
			foreach (object item in remItemsSelected)
			{
				listBoxToRemove.Items.Remove(item);
			}
		}
		/// <summary>
		/// Expects one contiguous block whose first selected item is its top, which
		/// areSelectedItemsMovable checks. Moving up takes the item just above the block and
		/// reinserts it below the block; moving down takes the item just below and reinserts it
		/// above. For example, with A, B, C, D and B, C selected, moving up gives B, C, A, D and
		/// moving down gives A, D, B, C; B and C are selected again afterward.
		/// </summary>
		private void moveSelectedField(ListBox listBoxSelected, bool bUp)
		{
			int insertPt = listBoxSelected.Items.IndexOf(listBoxSelected.SelectedItems[0]);
			int numMoving = listBoxSelected.SelectedItems.Count;
			if (bUp)
			{
				object prevItem = listBoxSelected.Items[insertPt - 1];
				listBoxSelected.Items.RemoveAt(insertPt - 1);
				listBoxSelected.Items.Insert(insertPt + numMoving - 1, prevItem);
				insertPt--;
			}
			else
			{
				int lastItem = insertPt + numMoving - 1;
				object nextItem = listBoxSelected.Items[lastItem + 1];
				listBoxSelected.Items.RemoveAt(lastItem + 1);
				listBoxSelected.Items.Insert(insertPt, nextItem);
				insertPt++;
			}
			listBoxSelected.SelectedItems.Clear();
			for (int i = 0; i < numMoving; i++)
			{
				object item = listBoxSelected.Items[insertPt + i];
				listBoxSelected.SelectedItems.Add(item);
			}
		}

		/// <summary>
		/// The stored format replaces the current settings object, and LoadFieldsData rebuilds both
		/// lists from it. Fitting fields are generated only when the systems actually contain
		/// fittings.
		/// </summary>
		private void OnComboSelectionChanged(object sendder, SelectionChangedEventArgs args)
		{
			PressureLossReportDataManager pMgr = PressureLossReportDataManager.Instance;
			settings = pMgr.getData(comboBoxFormat.SelectedItem.ToString());

			//if fitting info is selected and selected system have fitting instance
			//so need to generate the elements for fitting settings
			if (HasFittingsInSystem())
			{
				//if fitting fields is null or empty, generate them
				if (settings.FittingFields == null || settings.FittingFields.Count < 1)
					FittingsInfo.generateFittingFields(settings);
			}

			LoadFieldsData(settings);

			this.DataContext = settings;
		}

		/// <summary>
		/// InvalidateRequerySuggested makes WPF run the CanExecute handlers again, so the command
		/// buttons follow the new list selection.
		/// </summary>
		private void OnListSelectionChanged(Object sender, SelectionChangedEventArgs args)
		{
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// If the name dialog is cancelled, nothing changes. Otherwise the list state is written
		/// back, the current settings object takes the new name and is saved. A name that is new is
		/// added to the combo box and selected; an existing name leaves the selection as it is.
		/// </summary>
		private void OnSaveFormatClicked(Object sender, EventArgs e)
		{
			ReportFormatNameDialog dlg = new ReportFormatNameDialog();
			dlg.Owner = this;
			dlg.ShowDialog();

			if (!dlg.DialogResult.GetValueOrDefault())
				return;

			ReadFieldsData();
			settings.Name = dlg.ReportFormatName;
			PressureLossReportDataManager pMgr = PressureLossReportDataManager.Instance;
			pMgr.save(settings);

			if (!comboBoxFormat.Items.Contains(settings.Name))
			{
				int index = comboBoxFormat.Items.Add(settings.Name);
				comboBoxFormat.SelectedIndex = index;
			}
		}

		/// <summary>
		/// Deletion is refused when it would leave no usable format: when there is one format, or
		/// two where one of them is the last used data entry that is not listed under its own name.
		/// The confirmation dialog defaults to No. Deleting the format named as the last used
		/// report also removes the last used data entry.
		/// </summary>
		private void OnDeleteFormatClicked(Object sender, EventArgs e)
		{
			PressureLossReportDataManager pMgr = PressureLossReportDataManager.Instance;
			PressureLossReportFormats formats = pMgr.getAllFormats(true);

			if (formats == null || formats.Count < 1 || comboBoxFormat.Items.Count < 1)
				return;
			if (formats.Count == 1 || (formats.Count == 2 && pMgr.getLastUsedReportData() != null))
			{
				UIHelperFunctions.postWarning(ReportResource.deleteFormatTitle, ReportResource.deleteLastFormatMsg, ReportResource.deleteLastFormatSubMsg);
				return;
			}

			TaskDialog mainDialog = new TaskDialog(ReportResource.deleteFormatTitle);
			mainDialog.MainInstruction = ReportResource.deleteFormatMsg;
			mainDialog.AllowCancellation = true;
			mainDialog.CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No;
			mainDialog.DefaultButton = TaskDialogResult.No;
			mainDialog.TitleAutoPrefix = false;
			TaskDialogResult tResult = mainDialog.Show();
			if (TaskDialogResult.Yes.Equals(tResult))
			{
				string nameToDelete = comboBoxFormat.SelectedItem as string;
				// if it is a lastReport Data, different process in pMgr
				if (nameToDelete == pMgr.getLastUsedReportName())
				{
					PressureLossReportData lastData = pMgr.getLastUsedReportData();
					if (lastData != null)
					{
						pMgr.remove(lastData.Name);
					}
				}
				pMgr.remove(nameToDelete);
				// Selecting another entry (index 0, or index 1 when the deleted name is first) before
				// removing the item moves the selection off the deleted name. OnComboSelectionChanged
				// then loads that format.
				comboBoxFormat.SelectedIndex = (comboBoxFormat.Items.IndexOf(nameToDelete) == 0) ? 1 : 0;
				this.comboBoxFormat.Items.Remove(nameToDelete);
				this.comboBoxFormat.Items.Refresh();
			}
		}

		/// <summary>
		/// Selected available names are added at the end of the report list, and the available list
		/// is sorted again.
		/// </summary>
		private void AddFieldCmdExecuted(Object sender, ExecutedRoutedEventArgs e)
		{
			addRemoveFields(listBoxAvailableFields, listBoxReportFields);
			listBoxAvailableFields.Items.SortDescriptions.Add(new SortDescription("", ListSortDirection.Ascending));
		}
		private void AddFieldCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ((listBoxAvailableFields.SelectedItems.Count > 0));
		}

		/// <summary>
		/// Removed names go back to the available list, which is then sorted again.
		/// </summary>
		private void RemoveFieldCmdExecuted(Object sender, ExecutedRoutedEventArgs e)
		{
			addRemoveFields(listBoxReportFields, listBoxAvailableFields);
			listBoxAvailableFields.Items.SortDescriptions.Add(new SortDescription("", ListSortDirection.Ascending));
		}
		private void RemoveFieldCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ((listBoxReportFields.SelectedItems.Count > 0));
		}

		private void MoveItemUpCmdExecuted(Object sender, ExecutedRoutedEventArgs e)
		{
			moveSelectedField(listBoxReportFields, true);
		}
		private void MoveItemUpCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = areSelectedItemsMovable(listBoxReportFields, true);
		}

		private void MoveItemDownCmdExecuted(Object sender, ExecutedRoutedEventArgs e)
		{
			moveSelectedField(listBoxReportFields, false);
		}
		private void MoveItemDownCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = areSelectedItemsMovable(listBoxReportFields, false);
		}
		
		/// <summary>
		/// The loop accepts only selections whose items, in SelectedItems order, sit at consecutive
		/// indexes such as 2, 3, 4. A block selected bottom-first is rejected, which keeps
		/// SelectedItems[0] at the top as moveSelectedField needs. After the loop, prevIndex is the
		/// block's last index, which blocks a move down from the end.
		/// </summary>
		private bool areSelectedItemsMovable(ListBox theList, bool bUp)
		{
			//nothing selected, so can't move
			if (theList.SelectedIndex == -1)
				return false;
			//one of the selected items is in first position and moving up, so can't move
			if (bUp && theList.SelectedIndex == 0)
				return false;
			//one of the selected items is in last position and moving down, so can't move
			if (!bUp && theList.SelectedIndex == theList.Items.Count - 1)
				return false;
			//check to see if the selected items are contiguous
			int prevIndex = -1;
			foreach (object item in theList.SelectedItems)
			{
				int itemIndex = theList.Items.IndexOf(item);
				if (prevIndex != -1 && itemIndex != (prevIndex + 1))
				{
					return false;
				}
				prevIndex = itemIndex;
			}
			//the last selected item is in last position and moving down, so can't move
			if (!bUp && prevIndex >= theList.Items.Count - 1)
				return false;
			//theList is movable (as far as we can tell)
			return true;
		}

		/// <summary>
		/// The WinForms dialog edits the settings object in place. Default data is generated first
		/// if there are no settings.
		/// </summary>
		private void OnSegmentSettingsFieldsClicked(Object sender, EventArgs e)
		{
			if (settings == null)
				generateDefaultFormatData();

			PartialReportSettingsDlg dlg = new PartialReportSettingsDlg();
			dlg.initializeData(PartialReportSettingsDlgType.Segment, settings);
			dlg.Text = ReportResource.segmentSettings;
			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				dlg.Close();
		}
		/// <summary>
		/// Same flow as the segment settings, using the fitting field set.
		/// </summary>
		private void OnFittingSettingsFieldsClicked(Object sender, EventArgs e)
		{
			if (settings == null)
				generateDefaultFormatData();

			PartialReportSettingsDlg dlg = new PartialReportSettingsDlg();
			dlg.initializeData(PartialReportSettingsDlgType.Fitting, settings);
			dlg.Text = ReportResource.fittingSettings;
			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				dlg.Close();
		}
		/// <summary>
		/// The filter lists HTML first and CSV second, and FilterIndex counts from 1, so
		/// subtracting 1 gives the SaveType. For example, choosing CSV gives FilterIndex 2 and type
		/// 1. If writing fails, the dialog stays open and the settings are not recorded as last
		/// used.
		/// </summary>
		private void OnGenerateReportClicked(Object sender, EventArgs e)
		{
			System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			saveFileDialog.Filter = ReportResource.webPageFileFormat + "|*.html|" + ReportResource.csvFileFormat + "|*.csv";
			saveFileDialog.FilterIndex = 1;
			saveFileDialog.RestoreDirectory = true;

			if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				string fileName = saveFileDialog.FileName;
				if (!string.IsNullOrEmpty(fileName))
				{
					ReadFieldsData();

					if (generator == null)
						generator = new DataGenerator();

					//file types in order are:
					//type webPage = 0
					//type csv = 1
					//make sure saveFileDialog.Filter and SaveType match in order.
					SaveType type = (SaveType)(saveFileDialog.FilterIndex - 1);

					if (generator.SaveReportToFile(fileName, settings, type))
					{
						dismissDialog(true);

						PressureLossReportDataManager.Instance.saveLastUseReport(settings);

						if (settings.OpenAfterCreated)
						{
							// The file is opened on a separate thread so that starting the process
							// does not hold up the UI thread.
							var threadParams = new Thread(new ParameterizedThreadStart(doWork));
							threadParams.Start(fileName);
						}
					}
				}
			}
		}
		/// <summary>
		/// Closes with a false result and saves nothing.
		/// </summary>
		private void OnCancelReportClicked(Object sender, EventArgs e)
		{
			dismissDialog(false);
		}
	}
}
