/*
 * Takes over several built-in Revit commands by binding their command ids to add-in handlers at
 * startup, so Revit calls these handlers instead of its own. Each binding pairs a CanExecute
 * handler, which decides from the current state whether the command is enabled, with an Executed
 * handler. The systems-analysis command makes sure a main energy analysis detail model exists,
 * creating one after the user agrees, and then opens the analysis dialog. The schedule and
 * shrinker commands just open dialogs. The EAM check command runs property tests on the model and
 * on two gbXML exports, then appends the findings to a text report.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Collections.Generic;
using System.IO;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.ApplicationServices;

using EnergyAnalysis.Dialogs;
using EnergyAnalysis.PropertyTests;

namespace EnergyAnalysis
{
  public class Application : IExternalApplication
  {
    /// <summary>
    /// Set once in OnStartup from the host's version number and readable from anywhere afterward;
    /// it is null until startup has run.
    /// </summary>
    public static string RevitVersion { get ; private set ; }

    public Result OnShutdown(UIControlledApplication application)
    {
      return Result.Succeeded;
    }

    public Result OnStartup(UIControlledApplication application)
    {
      RevitVersion = application.ControlledApplication.VersionNumber;


      // Looking up a built-in command id and creating an add-in binding for it overrides that
      // command, so from then on Revit raises these events instead of running its own
      // implementation.
      RevitCommandId runAnalysisCommandId = RevitCommandId.LookupCommandId("ID_RUN_SYSTEMS_ANALYSIS");
      AddInCommandBinding runAnalysisBinding = application.CreateAddInCommandBinding(runAnalysisCommandId);
      runAnalysisBinding.Executed += new EventHandler<ExecutedEventArgs>(executeRunEnergyAnalysis);
      runAnalysisBinding.CanExecute += new EventHandler<CanExecuteEventArgs>(canExecuteRunEnergyAnalysis);

      RevitCommandId scheduleCommandId = RevitCommandId.LookupCommandId("ID_OPERATING_SCHEDULES");
      AddInCommandBinding scheduleCommandBinding = application.CreateAddInCommandBinding(scheduleCommandId);
      scheduleCommandBinding.Executed += new EventHandler<ExecutedEventArgs>(executeOperatingSchedules);
      scheduleCommandBinding.CanExecute += new EventHandler<CanExecuteEventArgs>(canExecuteOperatingSchedules);
      // The journal-ignored variant of the schedules command is bound to the same two handlers, so
      // both ids behave the same way.
      RevitCommandId scheduleCommandIdJornal = RevitCommandId.LookupCommandId("ID_OPERATING_SCHEDULES_JOURNAL_IGNORED");
      AddInCommandBinding scheduleCommandBindingJornal = application.CreateAddInCommandBinding(scheduleCommandIdJornal);
      scheduleCommandBindingJornal.Executed += new EventHandler<ExecutedEventArgs>(executeOperatingSchedules);
      scheduleCommandBindingJornal.CanExecute += new EventHandler<CanExecuteEventArgs>(canExecuteOperatingSchedules);

      {
        var c = application.CreateAddInCommandBinding(RevitCommandId.LookupCommandId("ID_CHECK_EAM")); 
        c.Executed += new EventHandler<ExecutedEventArgs>(ExecuteCheckEAM);
        c.CanExecute += new EventHandler<CanExecuteEventArgs>(CanExecuteCheckEAM);
      }
      {
        var c = application.CreateAddInCommandBinding(RevitCommandId.LookupCommandId("ID_SHRINKER_EAM")); 
        c.Executed += new EventHandler<ExecutedEventArgs>(ExecuteShrinker);
        // The shrinker command is enabled in every state, even when no document is open.
        c.CanExecute += (sender, e) => e.CanExecute = true;
      }

      return Result.Succeeded;
    }

    private void canExecuteRunEnergyAnalysis(object sender, CanExecuteEventArgs e)
    {
      // The sender is expected to be the UIApplication, and any other sender disables the command.
      UIApplication uiApp = sender as UIApplication;
      if (uiApp == null)
      {
        e.CanExecute = false;
        return;
      }

      if (uiApp.ActiveUIDocument != null)
      {
        // Disable the run command in family editor
        if (uiApp.ActiveUIDocument.Document.IsModifiable)
        {
          e.CanExecute = false;
          return;
        }
        else
        {
          e.CanExecute = true;
          return;
        }
      }
      else
      {
        e.CanExecute = false;
      }
    }

    private void executeRunEnergyAnalysis(object sender, ExecutedEventArgs e)
    {
      Document doc = e.ActiveDocument;

      if(doc == null)
      {
        return;
      }

      // The model is looked up once, and the flag is reused below, so a model created in this call
      // is not looked up again.
      bool eamFound = EnergyAnalysisDetailModel.GetMainEnergyAnalysisDetailModel(doc) != null;
      if (!eamFound)
      {
        var name = "TaskDialog_SystemsAnalysis_RequireEAM";
        TaskDialog taskDlg = new TaskDialog(Properties.Resources.StringMissingEAMTitle);
        taskDlg.Id = name;
        taskDlg.TitleAutoPrefix = false;
        taskDlg.MainInstruction = Properties.Resources.StringMissingEAMMainInstruction;
        taskDlg.CommonButtons = TaskDialogCommonButtons.Cancel;
        taskDlg.FooterText = string.Format("<a href=\"#\">{0}</a>", Properties.Resources.StringMissingEAMHelpTxt);
        // The do-not-show-again check box is keyed by the same name as the dialog id.
        taskDlg.EnableDoNotShowAgain(name, true, Properties.Resources.StringMissingEAMChkBoxTxt);
        taskDlg.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, Properties.Resources.StringMissingEAMOptionTxt);

        TaskDialogResult cmd = taskDlg.Show();
        // Only Cancel aborts; choosing the command link, or any other result, falls through to
        // creating the model.
        if (cmd == TaskDialogResult.Cancel)
        {
          return;
        }
      }

      if (!eamFound)
      {
        // Create changes the document, so it runs inside a transaction that is committed before
        // the dialog opens.
        Transaction trans = new Transaction(doc, "Create Energy Analysis Model");
        trans.Start();
        EnergyAnalysisDetailModelOptions options = new EnergyAnalysisDetailModelOptions();
        options.EnergyModelType = EnergyModelType.SpacesAndZones;

        EnergyAnalysisDetailModel energyModel = EnergyAnalysisDetailModel.Create(doc, options);
        trans.Commit();
      }

      ShowSystemAnalysisDialog(doc);
    }

    // The dialog is shown from a method of its own: a runtime without WPF then fails at the dialog, after the model is made.
    private static void ShowSystemAnalysisDialog(Document doc)
    {
      var dialog = new SystemAnalysisDialog(doc);
      dialog.ShowDialog();
    }
    
    /// <summary>
    /// This uses the same idle-document test as the run command, but the command is also disabled
    /// for family documents and when no document is active.
    /// </summary>
    private void canExecuteOperatingSchedules(object sender, CanExecuteEventArgs e)
    {
      UIApplication uiApp = sender as UIApplication;
      if (uiApp == null)
      {
        e.CanExecute = false;
        return;
      }

      if (uiApp.ActiveUIDocument != null && 
          !uiApp.ActiveUIDocument.Document.IsModifiable &&
          !uiApp.ActiveUIDocument.Document.IsFamilyDocument)
      {
        e.CanExecute = true;
        return;
      }

      e.CanExecute = false;
    }

    private void executeOperatingSchedules(object sender, ExecutedEventArgs e)
    {
      // This relies on canExecuteOperatingSchedules, which enables the command only when an idle,
      // non-family document is active.
      var dialog = new ScheduleSettingsDialog(e.ActiveDocument);
      dialog.ShowDialog();
    }

    private void CanExecuteCheckEAM(object sender, CanExecuteEventArgs e)
    {
      // The command is always enabled, and ExecuteCheckEAM handles a missing model itself by
      // posting a warning.
      e.CanExecute = true;
    }

    private void ExecuteCheckEAM(object sender, ExecutedEventArgs e)
    {
      try {

        // All energy analysis detail models in the document are gathered, and the checks run only
        // when there is exactly one. Zero models or several models fall through to the
        // could-not-find warning below.
        var eams = new FilteredElementCollector(e.ActiveDocument).OfClass(typeof(EnergyAnalysisDetailModel)).ToElements().ToList();
        if(eams.Count == 1)
        {
          var eam = eams.First() as EnergyAnalysisDetailModel;
          if (eam != null)
          {
            var csErrors = new List<(string why, List<string> dps)>();
            var xErrors = new List<(string why, List<string> dps)>();

            // Each property check returns diagnostics, and an empty sequence means the property
            // holds, so it is skipped.
            foreach (var prop in PropertyTesting.EamProps.EAMProperties)
            {
              IEnumerable<string> diagnostics = prop.Check(e.ActiveDocument, eam);
              bool isInEamRun = diagnostics.Any();
              if (!isInEamRun)
              {
                continue;
              }

              if (prop.TODO == null)
              {
                csErrors.Add(("regression: " + prop.Why, diagnostics.ToList()));
              }
              else
              {
                xErrors.Add(($"issue: {prop.Why} ({prop.TODO})", diagnostics.ToList()));
              }
            }


            // The export runs in a transaction that is rolled back afterward, so any change the
            // export makes to the document is discarded while the gbXML file on disk stays.
            using (var tg = new Transaction(e.ActiveDocument, "export gbxml"))
            {
              tg.Start();
              var gbxmlPath = "property-generated-gbxml.xml";
              // ExistingAnalysis exports from the model already present, and the file is written
              // to the process's current working directory.
              e.ActiveDocument.Export(Directory.GetCurrentDirectory(), gbxmlPath, new GBXMLExportOptions
              {
                ForceGbXMLExport = ForceGbxmlExportMode.ExistingAnalysis
              });

              var fullGbxmlPath = Path.Combine(Directory.GetCurrentDirectory(), gbxmlPath);
              foreach (var prop in PropertyTesting.GbxmlProps.GbxmlProperties)
              {
                IEnumerable<string> diagnostics = prop.Check(e.ActiveDocument, eam, fullGbxmlPath);
                bool isInEamRun = diagnostics.Any();
                if (!isInEamRun)
                {
                  continue;
                }

                if (prop.TODO == null)
                {
                  csErrors.Add(("regression: " + prop.Why, diagnostics.ToList()));
                }
                else
                {
                  xErrors.Add(($"issue: {prop.Why} ({prop.TODO})", diagnostics.ToList()));
                }
              }

              tg.RollBack();
            }

            using (var tg = new Transaction(e.ActiveDocument, "create EAM"))
            {
              tg.Start();
              var gbxmlPath = "property-generated-atf-gbxml.xml";
              e.ActiveDocument.Export(Directory.GetCurrentDirectory(), gbxmlPath, new GBXMLExportOptions
              {
                ForceGbXMLExport = ForceGbxmlExportMode.IncludeEnergyModel
              });

              var fullGbxmlPath = Path.Combine(Directory.GetCurrentDirectory(), gbxmlPath);
              foreach (var prop in PropertyTesting.GbxmlProps.GbxmlProperties)
              {
                IEnumerable<string> diagnostics = prop.Check(e.ActiveDocument, eam, fullGbxmlPath);
                bool isInEamRun = diagnostics.Any();
                if (!isInEamRun)
                {
                  continue;
                }

                if (prop.TODO_ATF == null)
                {
                  csErrors.Add(("ATF regression: " + prop.Why, diagnostics.ToList()));
                }
                else
                {
                  
                  xErrors.Add(($"ATF issue: {prop.Why} ({prop.TODO_ATF})", diagnostics.ToList()));
                }
              }

              tg.RollBack();
            }

            {
              // Each entry is capped at this many diagnostic lines, so an entry with 250 lines
              // writes 200 of them and then "...50 more".
              var maxNumLinesPerError = 200;
              var reportPath = Path.Combine(Directory.GetCurrentDirectory(), "gbxml-property-diagnostic.txt");

              // AppendText keeps the output of earlier runs, so the report gains one section per
              // checked document.
              using (var w = File.AppendText(reportPath))
              {
                w.WriteLine("issues in " + e.ActiveDocument.PathName);
                // Regressions are written before known issues.
                var countedErrors = csErrors.Concat(xErrors);
                foreach (var (why, dps) in countedErrors)
                {
                  w.WriteLine(why);
                  foreach (var dp in dps.Take(maxNumLinesPerError))
                  {
                    w.WriteLine("  " + dp);
                  }
                  if (dps.Count > maxNumLinesPerError)
                  {
                    w.WriteLine($"  ...{dps.Count - maxNumLinesPerError} more");
                  }
                  w.Flush();
                }

                w.Close();
              }

              // Only regressions raise a warning, and it names just the first one, pointing to the
              // report for the rest.
              if (csErrors.Count > 0)
              {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn($"{csErrors.First().why}, for details see {reportPath}", "Jane Doe", "2023/11/10", 280, "F:\\Ship26.4\\2026_px64\\RevitAdditions\\Source\\Addins\\EnergyAnalysis\\Source\\ShowInsight360\\Application.cs");
              }
              // Returning here skips the could-not-find warning, which is reached only when the
              // model count is not one or the element is not an energy analysis detail model.
              return;
            }
          }
        }

        Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("could not find eam", "Jane Doe", "2023/11/10", 285, "F:\\Ship26.4\\2026_px64\\RevitAdditions\\Source\\Addins\\EnergyAnalysis\\Source\\ShowInsight360\\Application.cs");

      } catch(Exception ex)
      {
        // Any failure is reported with its message and stack trace, then rethrown so Revit still
        // sees the exception.
        Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn($"unexpected exception: {ex.Message} {ex.StackTrace}", "Jane Doe", "2023/11/10", 290, "F:\\Ship26.4\\2026_px64\\RevitAdditions\\Source\\Addins\\EnergyAnalysis\\Source\\ShowInsight360\\Application.cs");
        throw;
      }
    }

    private void ExecuteShrinker(object sender, ExecutedEventArgs e)
    {
      var dialog = new EnergyAnalysis.PropertyTests.ShrinkerDialog(e.ActiveDocument);
      dialog.ShowDialog();
    }

  }
}
