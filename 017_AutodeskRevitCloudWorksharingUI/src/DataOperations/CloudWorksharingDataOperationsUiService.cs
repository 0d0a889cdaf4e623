/*
 * Opens cloud-hosted Revit models through the UI in two ways. One way activates a model that is
 * already open, or opens it from its cloud path after checking who holds a single-user session.
 * The other writes a chosen cloud version to a local file picked in a save dialog, opens that copy
 * detached, and saves it again. Errors from either path go to an OpenModelScope's handleError
 * inside a using block. SaveCloudModelAsLocalFile works on the active UI document, so it has to
 * run after OpenAndActivateDocument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudWorksharing.UI.Properties;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using AppException = Autodesk.Revit.Exceptions.InvalidOperationException;

namespace Autodesk.Revit.CloudWorksharing.UI.DataOperations
{
	public class CloudWorksharingDataOperationsUiService : ICloudWorksharingDataOperationsUiService
	{
		const string sRvtExtension = ".rvt";

		private readonly UIApplication _uiApplication;

		public CloudWorksharingDataOperationsUiService(UIApplication uiApplication)
		{
			_uiApplication = uiApplication;
		}

		/// <summary>
		/// Walks every open document and returns the cloud path whose region, project GUID and
		/// model GUID all match. It returns null when none match or when the application is null.
		/// Region is compared with string Equals, which is case-sensitive.
		/// </summary>
		private ModelPath isCloudModelAlreadyOpened(string region, Guid projectGuid, Guid modelGuid)
		{
			if (null != _uiApplication.Application)
			{
				var docs = _uiApplication.Application.Documents;
				foreach (Document d in docs)
				{
					if (d.IsModelInCloud)
					{
						var mp = d.GetCloudModelPath();
						if (mp.Region.Equals(region))
						{
							if (mp.GetProjectGUID().Equals(projectGuid))
							{
								if (mp.GetModelGUID().Equals(modelGuid))
								{
									return mp;
								}
							}
						}
					}
				}
			}
			return null;
		}

		public void OpenModel(
			string region,
			Guid projectGuid,
			Guid modelGuid,
			string modelType,
			string displayName,
			OpenOptions oopts)
		{
			// For example, "Tower" becomes "Tower.rvt", while "Tower.rvt" is left as it is.
			if (!displayName.EndsWith(sRvtExtension)) { displayName += sRvtExtension; }

			// Only the exact string "singleuser" selects single-user handling; any other value,
			// including null, is treated as workshared.
			var isSingleUser = (modelType == "singleuser");
			var mp = isCloudModelAlreadyOpened(region, projectGuid, modelGuid);
			// For an already open model the open is only an activation. An OpenModelScope is
			// created only if that activation throws, and then just to report the error.
			if (null != mp)
			{
				try
				{
					_uiApplication.OpenAndActivateDocument(mp, oopts, false);
				}
				catch (Exception e) {
					using (var docOpeningConsole = new OpenModelScope(_uiApplication, displayName, isSingleUser))
					{
						docOpeningConsole.handleError(e, _uiApplication.Application);
					}
				}
				return;
			}

			using (var docOpeningConsole = new OpenModelScope(_uiApplication, displayName, isSingleUser))
			{
				try
				{
					Application.ValidateUserConfigurationSettings(true);
					mp = new CloudPath(region, projectGuid, modelGuid);

					var currentSessionOwner = String.Empty;
					if (isSingleUser)
					{
						var owner = ModelUtils.GetSingleUserModelCurrentSessionOwner(mp).ToString();
						currentSessionOwner = owner;
						// Opening is refused only when an owner is reported and it differs from
						// the current username. An empty owner, or the current user's own session,
						// goes on to open normally.
						if (owner != String.Empty && currentSessionOwner != _uiApplication.Application.Username)
						{
							var msg = String.Format(Resources.String_Revit_ModelinUseMainInstruction, currentSessionOwner, displayName);
							docOpeningConsole.handleError(msg, Resources.String_Revit_ModelinUseMainContent);
							return;
						}
					}

					_uiApplication.OpenAndActivateDocument(mp, oopts, false );
				}
				catch (Exception e)
				{
					docOpeningConsole.handleError(e, _uiApplication.Application);
				}
			}
		}

		public void OpenModelAtVerison(
			string region,
			Guid projectGuid,
			Guid modelGuid,
			string modelType,
			int modelVersion,
			string displayName,
			string strDisplayTime,
			int displayVersion,
			OpenOptions oopts)
		{
			var isSingleUser = (modelType == "singleuser");
			// This is assigned only when the dialog is confirmed; every other branch returns, so
			// it is always set when the file is created below.
			ModelPath dummyMp;
			using (FileSaveDialog saveFile = new FileSaveDialog(Resources.FileSaveDialogRevit))
			{
				saveFile.InitialFileName = GetVersionFileName(displayName, strDisplayTime, displayVersion);
				if (saveFile.Show() == ItemSelectionDialogResult.Confirmed)
				{
					dummyMp = saveFile.GetSelectedModelPath();
					foreach (Document d in _uiApplication.Application.Documents)
					{
						// The chosen target is refused if any open document already has that path,
						// compared without regard to case, and the user is told with a dialog.
						if (String.Compare(d.PathName, dummyMp.GetPath(), System.StringComparison.InvariantCultureIgnoreCase) == 0)
						{
							TaskDialog disabledSaveFileDialog = new TaskDialog(Resources.FileSaveDialogAlreadyOpenedTitle);
							disabledSaveFileDialog.TitleAutoPrefix = false;
							disabledSaveFileDialog.MainInstruction = Resources.FileSaveDialogAlreadyOpenedInstruction;
							disabledSaveFileDialog.MainContent = Resources.FileSaveDialogAlreadyOpenedDescription;
							disabledSaveFileDialog.Show();
							return;
						}
					}			
				}
				else
				{
					return;
				}
			}
			using (OpenModelScope docOpeningConsole = new OpenModelScope(_uiApplication, displayName, isSingleUser))
			{
				try
				{
					ModelPath cloudMp = ModelPathUtils.ConvertCloudGUIDsToCloudPath(region, projectGuid, modelGuid);
					// Writes the requested cloud version to the path chosen in the dialog. Any
					// result other than Success is turned into an exception, which the catch below
					// reports.
					RelatedFileResult resultFile = RelatedFileUtils.CreateFileFromCloudVersion(cloudMp, dummyMp, true, RelatedFileType.Model, modelVersion);
					if (resultFile == RelatedFileResult.Success)
					{
						// These settings change the OpenOptions object passed in by the caller, so
						// the caller sees them afterwards.
						oopts.AllowOpeningLocalByWrongUser = true;
						SaveAsOptions saveAsOptions;
						// Single-user copies keep worksets but open with all of them closed;
						// workshared copies keep worksets, open them all, and are saved as
						// central below.
						if (isSingleUser)
						{
							WorksetConfiguration worksetConfig = new WorksetConfiguration(WorksetConfigurationOption.CloseAllWorksets);
							oopts.SetOpenWorksetsConfiguration(worksetConfig);
							oopts.DetachFromCentralOption = DetachFromCentralOption.DetachAndPreserveWorksets;
						}
						else
						{
							WorksetConfiguration worksetConfig = new WorksetConfiguration(WorksetConfigurationOption.OpenAllWorksets);
							oopts.SetOpenWorksetsConfiguration(worksetConfig);
							oopts.DetachFromCentralOption = DetachFromCentralOption.DetachAndPreserveWorksets;
						}
						// This copy becomes the active document, which is the one that
						// SaveCloudModelAsLocalFile then unloads links from and saves.
						_uiApplication.OpenAndActivateDocument(dummyMp, oopts, false);
						saveAsOptions = new SaveAsOptions();
						// Overwriting is required because the file at this path was already
						// created from the cloud version.
						saveAsOptions.OverwriteExistingFile = true;
						if (!isSingleUser)
						{
							saveAsOptions.SetWorksharingOptions(new WorksharingSaveAsOptions { SaveAsCentral = true, OpenWorksetsDefault = SimpleWorksetConfiguration.AllWorksets });
						}
						SaveCloudModelAsLocalFile(dummyMp, saveAsOptions);
					}
					else
					{
						throw new AppException("File from cloud version not created!");
					}
				}
				catch (Exception e)
				{
					docOpeningConsole.handleError(e, _uiApplication.Application);
				}
			}
		}

		/// <summary>
		/// A cloud model cannot become a local file, which is its downside. What can be done though, is to
		/// create a copy of the model that is closed and then unload all of its links.
		/// The resulting document is now no longer a cloud model, and should be saved with a new name.
		/// Currently, its path is the same as the cloud model which is not what we want.
		/// For document manipulation only the use the Revit API.
		/// </summary>
		/// <param name="modelPath">A cloud model path.</param>
		/// <param name="saveAsOptions">SaveAsOptions used for saving options.</param>
		private void SaveCloudModelAsLocalFile(ModelPath modelPath, SaveAsOptions saveAsOptions)
		{
			try
			{
				IList<ElementId> links = RevitLinkType.GetLinks(_uiApplication.ActiveUIDocument.Document, true, false);
				// Only links that are currently loaded are unloaded before the save.
				foreach (ElementId elid in links)
				{
					if (RevitLinkType.IsLoaded(_uiApplication.ActiveUIDocument.Document, elid))
					{
						RevitLinkType type = _uiApplication.ActiveUIDocument.Document.GetElement(elid) as RevitLinkType;
						if (type != null)
						{
							type.Unload(null);
						}
					}
				}
				_uiApplication.ActiveUIDocument.Document.SaveAs(modelPath, saveAsOptions);
			}
			catch (Exception ex)
			{
				// If unloading or saving fails, the failure is written to the journal and any file
				// already at the target path is deleted. The exception is then rethrown so that
				// the caller's OpenModelScope reports it.
				String path = modelPath.GetPath();
				_uiApplication.Application.WriteJournalComment($"Can't save document to: {path} {Environment.NewLine} {ex.Message}", true);
				if (File.Exists(path))
				{
					File.Delete(path);
					_uiApplication.Application.WriteJournalComment("Deleted document from: " + path, true);
				}
				throw;
			}
		}

		private string GetVersionFileName(string displayName, string strDisplayTime, int displayVersion)
		{
			string fileNameWithoutExt = Path.GetFileNameWithoutExtension(displayName);
			// Parsing uses the current culture. It runs before OpenModelAtVerison enters its try
			// block, so a time string that cannot be parsed throws out to that method's caller.
			var displayTime = DateTime.Parse(strDisplayTime);
			// The name takes the form "<name>_version_<n>_<time>.rvt". The time part holds the day
			// without a leading zero, the abbreviated month name, the year, and then the hour and
			// minute in 24-hour form.
			return $"{fileNameWithoutExt}_version_{displayVersion}_{displayTime.ToString("dMMMyyy_HHmm")}{sRvtExtension}";
		}
	}
}
