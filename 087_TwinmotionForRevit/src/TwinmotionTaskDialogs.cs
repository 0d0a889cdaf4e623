/*
 * Shows Revit task dialogs that report Twinmotion setup problems. Each public method fills a
 * TwinmotionTaskDialog with resource strings. CreateTaskDialog turns that into a TaskDialog with a
 * fixed help id, a footer anchor and, when text is given, a command link. Two of the dialogs act
 * on that link: one opens a web page, and the other runs the substitution settings command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TwinmotionForRevit;
using UserInterfaceUtility.Framework.Processes;
using DatasmithRevitExporter;

namespace TwinmotionForRevit
{
	public class TwinmotionTaskDialogs
	{
		private const string HelpResourceId = "ID_TWINMOTION_HELP";

		private static TaskDialog CreateTaskDialog(TwinmotionTaskDialog dialog)
		{
			// The footer is always wrapped in an anchor, and string.Format writes unset URL or
			// text as empty. TitleAutoPrefix is false, so Revit shows the title as given.
			TaskDialog taskDialog = new TaskDialog(dialog.Title)
			{
				MainInstruction = dialog.MainInstruction,
				MainContent = dialog.MainContent,
				MainIcon = dialog.MainIcon,
				TitleAutoPrefix = false,
				CommonButtons = dialog.CommonButtons,
				DefaultButton = dialog.DefaultButton,
				FooterText = string.Format("<a href=\"{0}\">{1}</a>", dialog.FooterLinkURL, dialog.FooterText),
				Id = HelpResourceId
			};

			// Only dialogs that set CommandLinkMainContent get CommandLink1. After Show, callers
			// test for that result.
			if (!string.IsNullOrEmpty(dialog.CommandLinkMainContent))
			{
				taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, dialog.CommandLinkMainContent, dialog.CommandLinkSupportContent);
			}

			return taskDialog;
		}

		public static void ShowTwinmotionIsNotInstalled(string selectedVersion, List<TMVersion> availableVersions)
		{
			TaskDialog taskDialog = CreateTaskDialog(new TwinmotionTaskDialog() {
				Title = TwinmotionResource.DialogTitle_TM,
				CommandLinkMainContent = TwinmotionResource.DialogCommandLinkText_TM,
				FooterText = TwinmotionResource.DialogFooterText_TM
			});

			// A null or empty version selects the generic instruction and content. Any other value
			// uses texts that name the requested version.
			if (string.IsNullOrEmpty(selectedVersion))
			{
				taskDialog.MainInstruction = TwinmotionResource.DialogMainInstruction_TM;
				taskDialog.MainContent = TwinmotionResource.DialogMainContent_TM;
			}
			else
			{
				taskDialog.MainInstruction = TwinmotionResource.DialogMainInstruction_TM_ver;

				// If versions were found, the content names the selected version and lists the
				// found versions joined by ", ". For example, two entries give "A, B".
				if (availableVersions.Count > 0)
				{
					taskDialog.MainContent = string.Format(TwinmotionResource.DialogMainContent_TM_ver, selectedVersion,
						string.Join(", ", availableVersions.Select(v => v.Version)));
				}
				else
				{
					taskDialog.MainContent = string.Format(TwinmotionResource.DialogMainContent_TM_ver_none, selectedVersion);
				}
			}

			// Show blocks until the dialog closes. Only a click on the command link opens the
			// page.
			if (taskDialog.Show() == TaskDialogResult.CommandLink1)
			{
				ProcessUtils.ProcessStart("https://manage.vendor.example/products", null, true, true);
			}
		}

		public static void ShowTwinmotionGPUDisabled()
		{
			TaskDialog taskDialog = CreateTaskDialog(new TwinmotionTaskDialog() {
				Title = TwinmotionResource.DialogTitle_GD,
				MainInstruction = TwinmotionResource.DialogMainInstruction_GD,
				MainContent = TwinmotionResource.DialogMainContent_GD,
				MainIcon = TaskDialogIcon.TaskDialogIconWarning,
				FooterText = TwinmotionResource.DialogFooterText_GD
			});

			taskDialog.Show();
		}

		public static void ShowDatasmithDllCannotBeLoaded()
		{
			TaskDialog taskDialog = CreateTaskDialog(new TwinmotionTaskDialog() {
				Title = TwinmotionResource.DialogTitle_DL,
				MainInstruction = TwinmotionResource.DialogMainInstruction_DL,
				MainContent = TwinmotionResource.DialogMainContent_DL,
				MainIcon = TaskDialogIcon.TaskDialogIconWarning
			});

			taskDialog.Show();
		}

		public static void ShowMissingTwinmotionLibrary(UIApplication application)
		{
			TaskDialog taskDialog = CreateTaskDialog(new TwinmotionTaskDialog() {
				Title = TwinmotionResource.DialogTitle_ML,
				MainInstruction = TwinmotionResource.DialogMainInstruction_ML,
				MainContent = TwinmotionResource.DialogMainContent_ML,
				FooterText = TwinmotionResource.DialogFooterText_ML,
				CommandLinkMainContent = TwinmotionResource.DialogCommandLinkText_ML,
				CommandLinkSupportContent = TwinmotionResource.DialogCommandLinkSupportText_ML,
				MainIcon = TaskDialogIcon.TaskDialogIconWarning
			});

			// Choosing the link calls the substitution settings command at once, with an empty
			// message and a null element set. Its Result is discarded.
			if (taskDialog.Show() == TaskDialogResult.CommandLink1)
			{
				string message = "";
				SubstitutionSettingsRevitCommand.ExecuteFunc(application, ref message, null);
			}
		}
	}
}
