/*
 * Reads exporter switches from DatasmithRevitExporterOptions and decides whether the Datasmith
 * exporter may start, and from which directory. GetRevitEngineDirLocation returns null when
 * initialization is skipped, when the registry value is missing, or when a required subfolder is
 * missing, and it logs the reason each time. HasValidGPUDriver returns true when the GPU check is
 * overridden or when it passes. isSubstitutionEnabled combines a global opt-out switch with the
 * per-document substitution settings.
 */
using Autodesk.Revit.DB;
using Microsoft.Win32;
using System.IO;

namespace TwinmotionForRevit
{
	public static class DatasmithExporterConfig
	{
		/// <summary>
		/// This private switch is read only by GetRevitEngineDirLocation; when it is set, the
		/// registry is never queried.
		/// </summary>
		private static bool SkipDatasmithRevitExporterInitialization
		{
			get
			{
				return DatasmithRevitExporterOptions.IsOptionSet("SkipDatasmithRevitExporterInitialization");
			}
		}

		private static bool IgnoreGPUCompatibilityCheckForDatasmithRevitExporterInitialization
		{
			get
			{
				return DatasmithRevitExporterOptions.IsOptionSet("IgnoreGPUCompatibilityCheckForDatasmithRevitExporterInitialization");
			}
		}

		public static bool EnableDatasmithInitializationOnStartup
		{
			get
			{
				return DatasmithRevitExporterOptions.IsOptionSet("EnableDatasmithInitializationOnStartup");
			}
		}

		public static bool EnableDatasmithRevitExporterVerboseLogging
		{
			get
			{
				return DatasmithRevitExporterOptions.IsOptionSet("EnableDatasmithRevitExporterVerboseLogging");
			}
		}
		/// <summary>
		/// Short-circuits to false when the disable option is set, so the document's substitution
		/// settings are read only when that option is absent. Both conditions must hold for true.
		/// </summary>
		public static bool isSubstitutionEnabled(Document doc)
		{
			return DatasmithRevitExporterOptions.IsOptionSet("DisableTwinmotionSubstitution") == false &&
					DatasmithRevitExporter.Substitution.SubstitutionSettingsManager.readSettings(doc).SubstitutionEnabled;
		}


		/// <summary>
		/// On the skip path this returns null, never an empty string; callers treat null and empty
		/// alike as failure.
		/// </summary>
		public static string GetRevitEngineDirLocation()
		{
			if (SkipDatasmithRevitExporterInitialization)
			{
				TwinmotionApplication.WriteInitializationComment("Skipping initialization (SkipDatasmithRevitExporterInitialization is set).");
				return null;
			}

			return FetchRevitEngineDirLocation();
		}

		/// <summary>
		/// The override is checked first, so a forced start skips the memory check entirely. The
		/// hardware message is logged only when the check actually runs and fails.
		/// </summary>
		public static bool HasValidGPUDriver()
		{
			if (IgnoreGPUCompatibilityCheckForDatasmithRevitExporterInitialization)
			{
				TwinmotionApplication.WriteInitializationComment("Forcing initialization (IgnoreGPUCompatibilityCheckForDatasmithRevitExporterInitialization is set).");
				return true;
			}

			if (DatasmithRevitExporterHelper.IsGPUMemoryEnough())
			{
				TwinmotionApplication.WriteInitializationComment("GPU Check passed.");
				return true;
			}

			TwinmotionApplication.WriteInitializationComment("Hardware configuration does not meet the Datasmith requirements.");
			return false;
		}

		private static string FetchRevitEngineDirLocation()
		{
			// Opens the 32-bit registry view under HKLM. A missing key gives null, which the ?.
			// below turns into a null value rather than an exception.
			using (RegistryKey UnrealEngineRegistryKey = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\EpicGames\Unreal Engine"))
			{
				string RevitEngineDir = UnrealEngineRegistryKey?.GetValue("RevitEngineDir") as string;

				if (string.IsNullOrEmpty(RevitEngineDir))
				{
					TwinmotionApplication.WriteInitializationComment("Skipping initialization because RevitEngineDir registry was not found.");
					return null;
				}

				// The root and its Binaries, Content and Shaders subfolders must all exist. The
				// loop stops at the first missing one, and only that one is logged; for example,
				// if Content is absent, Shaders is never checked and null is returned.
				string[] RevitEngineDirs = new string[]
				{
						RevitEngineDir,
						Path.Combine(RevitEngineDir, "Binaries"),
						Path.Combine(RevitEngineDir, "Content"),
						Path.Combine(RevitEngineDir, "Shaders"),
				};

				foreach (string dir in RevitEngineDirs)
				{
					if (!ValidateDirectoryExists(dir))
					{
						return null;
					}
				}

				return RevitEngineDir;
			}
		}

		private static bool ValidateDirectoryExists(string dir)
		{
			if (!Directory.Exists(dir))
			{
				TwinmotionApplication.WriteInitializationComment($"Skipping initialization because the directory '{dir}' was not found.");
				return false;
			}

			return true;
		}
	}
}
