/*
 * Builds one wrapper per operating day schedule and year schedule of the document, binds them to
 * the two lists, and lets list selections drive a calendar and a day usage view. The year list
 * feeds the calendar, and the day list sets which day schedule the calendar paints and which one
 * the usage view and name box show. Whenever the year changes or a day is painted, every day
 * schedule's InUse flag is recomputed from the calendar, and DeleteDay relies on that flag.
 * Creations and deletions go straight to the document inside the transaction the constructor
 * opens, and Dialog_Closing is the one place that rolls it back.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;

namespace EnergyAnalysis.Dialogs
{
    /// <summary>
    /// The operating schedules of the project: pick a year schedule, paint its days on the calendar with a day schedule,
    /// and set the day schedules' hourly values. Every change is made in one transaction that OK commits and Cancel rolls back.
    /// </summary>
    public partial class ScheduleSettingsDialog : ChildWindow
    {
        private readonly Document m_doc;
        private readonly Transaction m_transaction;
        private readonly RevitTransferObjects m_schedules = new RevitTransferObjects();

        public ScheduleSettingsDialog(Document doc)
        {
            InitializeComponent();
            SetParent(new UIApplication(doc.Application).MainWindowHandle);
            m_doc = doc;
            Title = EnergyAnalysis.Properties.Resources.StringScheduleTitle;
            YearTitle.Text = EnergyAnalysis.Properties.Resources.StringYearSchedules;
            DayTitle.Text = EnergyAnalysis.Properties.Resources.StringDayScheduleSettings;
            DayNameLabel.Text = EnergyAnalysis.Properties.Resources.StringDayScheduleName;
            NewDay.ToolTip = EnergyAnalysis.Properties.Resources.StringScheduleNewDayTooltip;
            CopyDay.ToolTip = EnergyAnalysis.Properties.Resources.StringScheduleCopyDayTooltip;
            DeleteDay.ToolTip = EnergyAnalysis.Properties.Resources.StringScheduleDeleteDayTooltip;
            Ok.Content = EnergyAnalysis.Properties.Resources.StringOK;
            Cancel.Content = EnergyAnalysis.Properties.Resources.StringCancel;

            // Started before any schedule is read or created, so the Create in NewDay_Click and
            // the Delete in DeleteDay_Click both fall inside it and vanish on rollback.
            m_transaction = new Transaction(doc, EnergyAnalysis.Properties.Resources.StringOperationalScheduleTransactionName);
            m_transaction.Start();

            m_schedules.DaySchedules = new ObservableCollection<RevitTransferObjects.DaySchedule>(new FilteredElementCollector(doc)
                .OfClass(typeof(BuildingOperatingDaySchedule)).Cast<BuildingOperatingDaySchedule>().Select(s => new RevitTransferObjects.DaySchedule(doc, s)));
            m_schedules.YearSchedules = new ObservableCollection<RevitTransferObjects.YearSchedule>(new FilteredElementCollector(doc)
                .OfClass(typeof(BuildingOperatingYearSchedule)).Cast<BuildingOperatingYearSchedule>().Select(s => new RevitTransferObjects.YearSchedule(doc, s)));
            YearList.ItemsSource = m_schedules.YearSchedules;
            DayList.ItemsSource = m_schedules.DaySchedules;
            // With no year schedules the dialog is disabled and no list item is selected; the
            // transaction stays open until closing rolls it back.
            if (m_schedules.YearSchedules.Count == 0)
            {
                TaskDialog.Show(EnergyAnalysis.Properties.Resources.StringScheduleTitle, EnergyAnalysis.Properties.Resources.StringScheduleThereAreNoSchedules);
                IsEnabled = false;
                return;
            }
            // Setting these indices raises both SelectionChanged handlers, which load the
            // calendar, the in-use flags and the day view.
            YearList.SelectedIndex = 0;
            DayList.SelectedIndex = 0;
        }

        private RevitTransferObjects.DaySchedule SelectedDay => DayList.SelectedItem as RevitTransferObjects.DaySchedule;

        private void YearList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection stores null and leaves the calendar showing the previous year.
            m_schedules.SelectedYearSchedule = YearList.SelectedItem as RevitTransferObjects.YearSchedule;
            if (m_schedules.SelectedYearSchedule != null)
            {
                Calendar.SetYear(m_schedules.SelectedYearSchedule);
                RefreshInUse();
            }
        }

        private void DayList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Passed on even when null, so the calendar then has no schedule to paint; only the
            // name box and the usage refresh wait for a selection.
            Calendar.ScheduleToApply = SelectedDay;
            DayUsage.ds = SelectedDay;
            if (SelectedDay != null)
            {
                DayName.Text = SelectedDay.Name;
                DayUsage.Refresh();
            }
        }

        /// <summary>
        /// Painting a day can put one schedule into use and take another out of use, so the flags
        /// are rebuilt.
        /// </summary>
        private void Calendar_ScheduleApplied(object sender, EventArgs e) => RefreshInUse();

        /// <summary>A day schedule is in use while a day of the selected year has it.</summary>
        private void RefreshInUse()
        {
            foreach (var day in m_schedules.DaySchedules)
            {
                day.InUse = Calendar.InUse(day);
            }
        }

        private void DayName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SelectedDay == null)
            {
                return;
            }
            // A blank name is refused. Resetting the text raises this handler again with the old
            // name, which passes the check and is stored back unchanged.
            if (string.IsNullOrWhiteSpace(DayName.Text))
            {
                TaskDialog.Show(EnergyAnalysis.Properties.Resources.StringScheduleTitle, EnergyAnalysis.Properties.Resources.StringScheduleNameEmpty);
                DayName.Text = SelectedDay.Name;
                return;
            }
            SelectedDay.Name = DayName.Text;
        }

        private void NewDay_Click(object sender, RoutedEventArgs e)
        {
            var day = new RevitTransferObjects.DaySchedule(m_doc, BuildingOperatingDaySchedule.Create(m_doc, EnergyAnalysis.Properties.Resources.StringDefualtNewDayName));
            Insert(day);
        }

        private void CopyDay_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDay != null)
            {
                // The copy's name is the old one plus " 2": "Office" gives "Office 2", and copying
                // that gives "Office 2 2".
                Insert(SelectedDay.CopyWithName(SelectedDay.Name + " 2"));
            }
        }

        /// <summary>Inserts a day schedule below the selected one and selects it.</summary>
        private void Insert(RevitTransferObjects.DaySchedule day)
        {
            // SelectedIndex is -1 when nothing is selected, so the new schedule then goes to the
            // top, at index 0; setting SelectedItem raises DayList_SelectionChanged for it.
            m_schedules.DaySchedules.Insert(DayList.SelectedIndex + 1, day);
            DayList.SelectedItem = day;
        }

        private void DeleteDay_Click(object sender, RoutedEventArgs e)
        {
            var day = SelectedDay;
            if (day == null)
            {
                return;
            }
            // A day schedule that a day of the year still has can't go.
            if (day.InUse)
            {
                TaskDialog.Show(EnergyAnalysis.Properties.Resources.StringScheduleTitle, EnergyAnalysis.Properties.Resources.StringCantDelete);
                return;
            }
            // Removed from the document first, inside the open transaction, so Cancel brings it
            // back; then it is dropped from the list.
            m_doc.Delete(day.revitDaySchedule.Id);
            m_schedules.DaySchedules.Remove(day);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Commit must come before Close, because Close raises Dialog_Closing, which rolls back
            // a transaction it finds still started.
            m_transaction.Commit();
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel itself touches no transaction; the rollback happens in Dialog_Closing, which
            // also covers closing the window any other way.
            DialogResult = false;
            Close();
        }

        private void Dialog_Closing(object sender, CancelEventArgs e)
        {
            if (m_transaction.HasStarted())
            {
                m_transaction.RollBack();
            }
        }
    }
}
