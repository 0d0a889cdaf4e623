using Autodesk.DatasmithRevitExporter;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using DatasmithRevitExporter;
using DatasmithRevitExporter.Substitution;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace TwinmotionForRevit
{
	public class TwinmotionApplication : IExternalApplication
	{
		private static DatasmithRevitExporter.TMVersion tmVersion = null;
		private static string tmVersionStr = null;

		public static string AssemblyPath
		{
			get
			{
				return Assembly.GetExecutingAssembly().Location;
			}
		}

		public static string AssemblyDir
		{
			get
			{
				return Path.GetDirectoryName(AssemblyPath);
			}
		}

		public static UIControlledApplication RevitApp { get; private set; }
		public static ControlledApplication ControlledRevitApp { get { return RevitApp.ControlledApplication; } }

		public Result OnStartup(UIControlledApplication application)
		{
			RevitApp = application;
			TwinmotionCommands.OverrideCommands(application);
			DatasmithSetup.Startup();
			SharedParameterUtils.Startup();
			return Result.Succeeded;
		}

		public Result OnShutdown(UIControlledApplication application)
		{
			DatasmithSetup.Shutdown(application);
			SharedParameterUtils.Shutdown();
			return Result.Succeeded;
		}

		public static void WriteComment(string prefix, string comment, bool timeStamp)
		{
			string commentString = prefix + ": " + comment;
			ControlledRevitApp.WriteJournalComment(commentString, timeStamp);
		}

		public static void WriteInitializationComment(string comment) => WriteComment("DatasmithRevitExporterInitialization", comment, true);

		public static void WriteWarningComment(string comment) => WriteComment("DatasmithRevitExporterWarning", comment, true);

		public static void WriteVerboseComment(string comment)
		{
			if (!DatasmithExporterConfig.EnableDatasmithRevitExporterVerboseLogging)
			{
				return;
			}
			WriteComment("DatasmithRevitExporterVerbose", comment, true);
		}

		public static DatasmithRevitExporter.TMVersion GetTMVersion(bool showErrDialog)
		{
			string requiredVersion = GetSelectedVersion();

			// Short circuit subsequent searches if we're already on a version
			if (tmVersion != null && tmVersionStr == requiredVersion) return tmVersion;

			List<DatasmithRevitExporter.TMVersion> versions = TMLocator.GetAvailableVersions();

			// Note that the selection is derived from the sort order in TMLocator.
			tmVersion = versions?.FirstOrDefault(v =>
			{
				if (String.IsNullOrEmpty(requiredVersion)) return true; // Use current version
				else if (v.Version.Equals(requiredVersion, StringComparison.CurrentCultureIgnoreCase)) return true;
				else if (v.ExePath.Equals(requiredVersion, StringComparison.CurrentCultureIgnoreCase)) return true;
				else if (v.ExePath.StartsWith(requiredVersion, StringComparison.CurrentCultureIgnoreCase) && requiredVersion.IndexOf("Twinmotion", StringComparison.CurrentCultureIgnoreCase) >= 0)
					return true;
				return false;
			});

			tmVersionStr = requiredVersion;
			DatasmithOpenInTwinmotionCommand.TMVersion = tmVersion; // Cache this with the command which is the only thing executed outside this class.
			// Write error message if Twinmotion is not installed
			if (tmVersion == null && showErrDialog)
			{
				TwinmotionTaskDialogs.ShowTwinmotionIsNotInstalled(requiredVersion, versions);
			}
			return tmVersion;
		}

		static string GetSelectedVersion()
		{
			IDictionary<string, string> paths = ControlledRevitApp.GetLibraryPaths();
			_ = paths.TryGetValue("Twinmotion Version", out string path); // Understands either path or version
			return path;
		}
	}

	public class CommandData
	{
		public string CommandId;
		public EventHandler<Autodesk.Revit.UI.Events.CanExecuteEventArgs> CanExecuteFunc;
		public ExecuteFunc ExecuteFunc;
		public bool NeedsGPU = true;
		public bool NeedsTM = true;
	}


	public class TwinmotionCommands
	{
		private static Dictionary<uint, CommandData> CommandMap = new Dictionary<uint, CommandData>();

		public static void OverrideCommands(UIControlledApplication application)
		{
			List<CommandData> commandDatas = new()
			{
				new CommandData()
				{
					CommandId = "ID_OPEN_IN_TWINMOTION",
					CanExecuteFunc = CanExecuteIn3DView,
					ExecuteFunc = ExecuteOpenInTwinmotion
				},
				new CommandData()
				{
					CommandId = "ID_TWINMOTION_DIRECT_LINK_AUTOSYNC_ENABLE",
					CanExecuteFunc = CanExecuteAutoSyncEnable,
					ExecuteFunc = ExecuteAutoSyncEnable
				},
				new CommandData()
				{
					CommandId = "ID_TWINMOTION_DIRECT_LINK_AUTOSYNC_DISABLE",
					CanExecuteFunc = CanExecuteAutoSyncDisable,
					ExecuteFunc = DatasmithAutoSyncRevitCommand.ExecuteFunc
				},
				new CommandData()
				{
					CommandId = "ID_TWINMOTION_DIRECT_LINK_SYNCHRONIZE",
					CanExecuteFunc = CanExecuteIn3DView,
					ExecuteFunc = ExecuteDatasmithSync
				},
				new CommandData()
				{
					CommandId = "ID_TWINMOTION_DIRECT_LINK_CONNECTIONS",
					CanExecuteFunc = CanExecuteInActiveDocument,
					ExecuteFunc = ExecuteConnections
				},
				new CommandData()
				{
					CommandId="ID_TWINMOTION_EXPORT_TO_DATASMITH_FILE",
					CanExecuteFunc = CanExecuteIn3DView,
					ExecuteFunc = DatasmithExportRevitCommand.ExecuteFunc,
					NeedsGPU = false,
					NeedsTM = false
				},
				new CommandData()
				{
					CommandId = "ID_TWINMOTION_MESSAGES",
					CanExecuteFunc = CanExecuteInActiveDocument,
					ExecuteFunc = DatasmithShowMessagesRevitCommand.ExecuteFunc,
					NeedsGPU = false,
					NeedsTM = false
				},
				new CommandData()
				{
					CommandId = "ID_TWINMOTION_SETTINGS",
					CanExecuteFunc = CanExecuteInActiveDocument,
					ExecuteFunc = DatasmithShowSettingsRevitCommand.ExecuteFunc,
					NeedsGPU = false,
					NeedsTM = false
				},
				new CommandData()
				{
					CommandId = "ID_TWINMOTION_SUB_SETTINGS",
					CanExecuteFunc = CanExecuteInActiveDocument,
					ExecuteFunc = SubstitutionSettingsRevitCommand.ExecuteFunc,
					NeedsGPU = false,
					NeedsTM = true,
				}
			};

			foreach (CommandData commandData in commandDatas)
			{
				RevitCommandId commandId = RevitCommandId.LookupCommandId(commandData.CommandId);
				AddInCommandBinding bind = application.CreateAddInCommandBinding(commandId);
				bind.CanExecute += commandData.CanExecuteFunc;
				bind.Executed += ExecuteCommand;
				CommandMap[(uint)commandId.Id] = commandData;
			}
		}

		static CommandData GetCommandData(RevitCommandId commandId)
		{
			_ = CommandMap.TryGetValue((uint)commandId.Id, out CommandData v);
			return v;
		}

		static void ExecuteCommand(object sender, ExecutedEventArgs args)
		{
			UIApplication uiApp = sender as UIApplication ?? throw new Exception("TwinmotionForRevitException: Where is the UIApplication?");

			CommandData commandData = GetCommandData(args.CommandId) ?? throw new Exception("TwinmotionForRevitException: Where is the commandData?");
			try
			{
				// Check for valid GPU first, before updating Direct Link, or connecting.
				if (commandData.NeedsGPU && !DatasmithExporterConfig.HasValidGPUDriver())
				{
					TwinmotionApplication.WriteWarningComment("Command '" + commandData.CommandId + "' failed: GPU driver is not valid or compatible.");
					TwinmotionTaskDialogs.ShowTwinmotionGPUDisabled();
					return;
				}

				if (!DatasmithSetup.Initialized)
				{
					DatasmithSetup.Initialize();

					int delay;
					if (commandData.CommandId.Equals("ID_TWINMOTION_DIRECT_LINK_CONNECTIONS"))
					{
						delay = 800;
					}
					else
					{
						delay = 200;
					}
					Thread.Sleep(delay);
				}

				if (!DatasmithSetup.Initialized)
				{
					TwinmotionApplication.WriteWarningComment("Datasmith was not initialized. Can't execute the command.");
					return;
				}
				DatasmithSetup.SetActiveDirectLink(uiApp.ActiveUIDocument.Document);

				// If the command requires Twinmotion, then make sure it exists.
				if (commandData.NeedsTM && TwinmotionApplication.GetTMVersion(true) == null)
				{
					TwinmotionApplication.WriteWarningComment("Command '" + commandData.CommandId + "' failed: Twinmotion is not installed or path not found.");
					return;
				}

				TwinmotionApplication.WriteVerboseComment("Attempting to execute " + commandData.CommandId + ".");

				string outMessage = string.Empty;
				Result result = commandData.ExecuteFunc(uiApp, ref outMessage, new ElementSet());
				TwinmotionApplication.WriteVerboseComment("Done executing " + commandData.CommandId + ". Result: " + result + ". Message: " + outMessage);
			}
			catch (Exception ex)
			{
				TwinmotionApplication.WriteWarningComment($"Exception executing command '{commandData.CommandId}' '{ex.Message}'.");
			}
		}

		static void CanExecuteIn3DView(object sender, CanExecuteEventArgs args)
		{
			UIApplication uiApp = sender as UIApplication;

			args.CanExecute &= uiApp?.ActiveUIDocument?.ActiveGraphicalView is View3D;

			// Require that active document is project not family, because we can't tell Revit to
			//  export or show messages if the active document is an isolated family editor.
			args.CanExecute &= uiApp?.ActiveUIDocument?.Document.IsFamilyDocument == false;
		}

		static void CanExecuteInActiveDocument(object sender, CanExecuteEventArgs args)
		{
			UIApplication uiApp = sender as UIApplication;

			// Any document can be active with these commands.
			args.CanExecute &= uiApp?.ActiveUIDocument != null;

			// Require that active document is project not family, because we can't tell Revit to
			//  export or show messages if the active document is an isolated family editor.
			args.CanExecute &= uiApp?.ActiveUIDocument?.Document.IsFamilyDocument == false;
		}

		static void CanExecuteAutoSyncEnable(object sender, CanExecuteEventArgs args)
		{
			CanExecuteInActiveDocument(sender, args);
			DatasmithRevitExporter.FDirectLink currentInstance = DatasmithRevitExporter.FDocument.ActiveDocument?.ActiveDirectLinkInstance;
			args.CanExecute &= currentInstance == null || !currentInstance.bAutoSync;
		}

		static void CanExecuteAutoSyncDisable(object sender, CanExecuteEventArgs args)
		{
			CanExecuteInActiveDocument(sender, args);
			DatasmithRevitExporter.FDirectLink currentInstance = DatasmithRevitExporter.FDocument.ActiveDocument?.ActiveDirectLinkInstance;
			args.CanExecute &= currentInstance != null && currentInstance.bAutoSync;
		}

		static Result SetActiveViewAndExecuteFunc(ExecuteFunc executeFunc, UIApplication uiApp, ref string OutCommandMessage, ElementSet OutElements)
		{
			View3D excViewView = uiApp?.ActiveUIDocument?.ActiveGraphicalView as View3D;
			if (excViewView == null)
			{
				TwinmotionApplication.WriteWarningComment($"SetActiveViewAndExecuteFunc: Not in active 3d View?");
				return Result.Failed;
			}

			DatasmithRevitExporter.FDirectLink currentInstance = DatasmithRevitExporter.FDocument.ActiveDocument?.ActiveDirectLinkInstance;
			if (currentInstance == null)
			{
				TwinmotionApplication.WriteWarningComment($"SetActiveViewAndExecuteFunc: Direct link not established?");
				return Result.Failed;
			}

			TwinmotionApplication.WriteVerboseComment($"Direct link oldView = '{currentInstance.SyncView?.Name}' oldViewId = '{currentInstance.SyncView?.Id}' newView = '{excViewView.Name}' newViewId = '{excViewView.Id}'.");
			currentInstance.ChangeSyncView(excViewView);
			return executeFunc(uiApp, ref OutCommandMessage, OutElements);
		}

		static Result ExecuteOpenInTwinmotion(UIApplication uiApp, ref string OutCommandMessage, ElementSet OutElements)
		{
			return SetActiveViewAndExecuteFunc(DatasmithOpenInTwinmotionCommand.ExecuteFunc, uiApp, ref OutCommandMessage, OutElements);
		}

		static Result ExecuteDatasmithSync(UIApplication uiApp, ref string OutCommandMessage, ElementSet OutElements)
		{
			return SetActiveViewAndExecuteFunc(DatasmithSyncRevitCommand.ExecuteFunc, uiApp, ref OutCommandMessage, OutElements);
		}

		static Result ExecuteAutoSyncEnable(UIApplication uiApp, ref string OutCommandMessage, ElementSet OutElements)
		{
			View3D liveLinkView = uiApp?.ActiveUIDocument?.ActiveGraphicalView as View3D;
			if (liveLinkView == null)
			{
				TwinmotionApplication.WriteWarningComment($"ExecuteAutoSyncEnable: Not in active 3d View?");
				return Result.Failed;
			}

			return SetActiveViewAndExecuteFunc(DatasmithAutoSyncRevitCommand.ExecuteFunc, uiApp, ref OutCommandMessage, OutElements);
		}

		static Result ExecuteConnections(UIApplication uiApp, ref string OutCommandMessage, ElementSet OutElements)
		{
			DatasmithRevitExporter.FDirectLink currentInstance = DatasmithRevitExporter.FDocument.ActiveDocument?.ActiveDirectLinkInstance;
			if (currentInstance == null)
			{
				TwinmotionApplication.WriteWarningComment($"ExecuteConnections: No Direct link connection established - no 3d view in the document?");
				return Result.Failed;
			}

			return DatasmithManageConnectionsRevitCommand.ExecuteFunc(uiApp, ref OutCommandMessage, OutElements);
		}
	}

	[TransactionAttribute(TransactionMode.Manual)]
	public class SubstitutionSettingsRevitCommand
		: IExternalCommand
	{
		public static Result ExecuteFunc(UIApplication InUIApplication, ref string OutCommandMessage, ElementSet OutElements)
		{
			TMVersion tmVersion = TwinmotionApplication.GetTMVersion(true);
			RenderingSubstitutionData subData = RenderingSubstitutionUtils.GetRenderingSubstitutionData(InUIApplication.Application, tmVersion);
			if (subData == null)
			{
				return Result.Failed;
			}

			SubstitutionSettingsManager.SubSettings settings = SubstitutionSettingsManager.readSettings(InUIApplication.ActiveUIDocument.Document);

			string transctionStr = settings.SubstitutionEnabled ? TwinmotionResource.TransactionSubstitutionDisable : TwinmotionResource.TransactionSubstitutionEnable;
			using (TransactionGroup transSubGroup = new TransactionGroup(InUIApplication.ActiveUIDocument.Document, transctionStr))
			{
				transSubGroup.Start();

				SubstitutionSettingsViewModel substViewModel = new SubstitutionSettingsViewModel(settings, subData.TwinMotionLibPath);
				SubstitutionSettingsDialog settingsDialog = new SubstitutionSettingsDialog(InUIApplication, substViewModel);
				bool bDialogOk = settingsDialog.ShowDialog().Value;

				if (bDialogOk)
				{
					if (settings.SubstitutionEnabled != substViewModel.SubstitutionEnabled)
					{
						settings.SubstitutionEnabled = substViewModel.SubstitutionEnabled;
						SubstitutionSettingsManager.writeSettings(InUIApplication.ActiveUIDocument.Document, settings);

						// If this is being enabled, create the substitution parameter.
						if (settings.SubstitutionEnabled)
						{
							SharedParameterUtils.CreateSubstituitionParameter(InUIApplication);
						}
					}

					if (substViewModel.TMLibPath != subData.TwinMotionLibPath)
					{
						IDictionary<string, string> libraryPaths = InUIApplication.Application.GetLibraryPaths();
						libraryPaths["Twinmotion Library"] = substViewModel.TMLibPath;
						InUIApplication.Application.SetLibraryPaths(libraryPaths);
					}
				}

				transSubGroup.Assimilate();
			}

			return Result.Succeeded;
		}

		public Result Execute(Autodesk.Revit.UI.ExternalCommandData InCommandData, ref string OutCommandMessage, ElementSet OutElements)
		{
			return ExecuteFunc(InCommandData.Application, ref OutCommandMessage, OutElements);
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
	public class TwinmotionResource
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					ResourceManager temp = new ResourceManager("TwinmotionForRevit.TwinmotionResource", typeof(TwinmotionResource).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		public static string DialogCancelButtonTitle => ResourceManager.GetString("DialogCancelButtonTitle", resourceCulture);

		public static string DialogClearSelectionButtonTitle => ResourceManager.GetString("DialogClearSelectionButtonTitle", resourceCulture);

		public static string DialogCommandLinkSupportText_ML => ResourceManager.GetString("DialogCommandLinkSupportText_ML", resourceCulture);

		public static string DialogCommandLinkText_ML => ResourceManager.GetString("DialogCommandLinkText_ML", resourceCulture);

		public static string DialogCommandLinkText_TM => ResourceManager.GetString("DialogCommandLinkText_TM", resourceCulture);

		public static string DialogEnableSubstitutionLabel => ResourceManager.GetString("DialogEnableSubstitutionLabel", resourceCulture);

		public static string DialogFileLocationLabel => ResourceManager.GetString("DialogFileLocationLabel", resourceCulture);

		public static string DialogFooterText_GD => ResourceManager.GetString("DialogFooterText_GD", resourceCulture);

		public static string DialogFooterText_ML => ResourceManager.GetString("DialogFooterText_ML", resourceCulture);

		public static string DialogFooterText_TM => ResourceManager.GetString("DialogFooterText_TM", resourceCulture);

		public static string DialogHelpLinkLabel => ResourceManager.GetString("DialogHelpLinkLabel", resourceCulture);

		public static string DialogInvalidLibPath => ResourceManager.GetString("DialogInvalidLibPath", resourceCulture);

		public static string DialogMainContent_DL => ResourceManager.GetString("DialogMainContent_DL", resourceCulture);

		public static string DialogMainContent_GD => ResourceManager.GetString("DialogMainContent_GD", resourceCulture);

		public static string DialogMainContent_ML => ResourceManager.GetString("DialogMainContent_ML", resourceCulture);

		public static string DialogMainContent_TM => ResourceManager.GetString("DialogMainContent_TM", resourceCulture);

		public static string DialogMainContent_TM_ver => ResourceManager.GetString("DialogMainContent_TM_ver", resourceCulture);

		public static string DialogMainContent_TM_ver_none => ResourceManager.GetString("DialogMainContent_TM_ver_none", resourceCulture);

		public static string DialogMainInstruction_DL => ResourceManager.GetString("DialogMainInstruction_DL", resourceCulture);

		public static string DialogMainInstruction_GD => ResourceManager.GetString("DialogMainInstruction_GD", resourceCulture);

		public static string DialogMainInstruction_ML => ResourceManager.GetString("DialogMainInstruction_ML", resourceCulture);

		public static string DialogMainInstruction_TM => ResourceManager.GetString("DialogMainInstruction_TM", resourceCulture);

		public static string DialogMainInstruction_TM_ver => ResourceManager.GetString("DialogMainInstruction_TM_ver", resourceCulture);

		public static string DialogSubstitutionBrowseButtonTitle => ResourceManager.GetString("DialogSubstitutionBrowseButtonTitle", resourceCulture);

		public static string DialogSubstitutionButtonTitle => ResourceManager.GetString("DialogSubstitutionButtonTitle", resourceCulture);

		public static string DialogSubstitutionTypeLabel => ResourceManager.GetString("DialogSubstitutionTypeLabel", resourceCulture);

		public static string DialogTitle_DL => ResourceManager.GetString("DialogTitle_DL", resourceCulture);

		public static string DialogTitle_GD => ResourceManager.GetString("DialogTitle_GD", resourceCulture);

		public static string DialogTitle_ML => ResourceManager.GetString("DialogTitle_ML", resourceCulture);

		public static string DialogTitle_SS => ResourceManager.GetString("DialogTitle_SS", resourceCulture);

		public static string DialogTitle_SubstitutionSelection => ResourceManager.GetString("DialogTitle_SubstitutionSelection", resourceCulture);

		public static string DialogTitle_TM => ResourceManager.GetString("DialogTitle_TM", resourceCulture);

		public static string ErrorSubstitutionTurnedOff => ResourceManager.GetString("ErrorSubstitutionTurnedOff", resourceCulture);

		public static string LibraryPathPrefix => ResourceManager.GetString("LibraryPathPrefix", resourceCulture);

		public static string ParameterDefaultValue => ResourceManager.GetString("ParameterDefaultValue", resourceCulture);

		public static string ParameterName => ResourceManager.GetString("ParameterName", resourceCulture);

		public static string TransactionCreateSubstitutionParameter => ResourceManager.GetString("TransactionCreateSubstitutionParameter", resourceCulture);

		public static string TransactionSubstitutionDisable => ResourceManager.GetString("TransactionSubstitutionDisable", resourceCulture);

		public static string TransactionSubstitutionEnable => ResourceManager.GetString("TransactionSubstitutionEnable", resourceCulture);

		internal TwinmotionResource()
		{
		}
	}

	public class TwinmotionTaskDialog
	{
		public string Title = TwinmotionResource.DialogTitle_TM;
		public string MainInstruction;
		public string MainContent;
		public string CommandLinkMainContent;
		public string CommandLinkSupportContent;
		public TaskDialogCommonButtons CommonButtons = TaskDialogCommonButtons.Close;
		public TaskDialogResult DefaultButton = TaskDialogResult.Close;
		public TaskDialogIcon MainIcon;
		public string FooterText;
		public string FooterLinkURL = "#";
	}
}
