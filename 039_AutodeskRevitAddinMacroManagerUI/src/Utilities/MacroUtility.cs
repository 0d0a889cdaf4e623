/*
 * Manages macro projects by running the dotnet CLI and VS Code through hidden cmd.exe processes.
 * Tool paths from settings are checked by GetValidPath, which falls back to searching the combined
 * machine, user and process PATH values. ExecuteCommand then puts the checked tool folders at the
 * front of the child's PATH. Template setup reads `dotnet new list` output, clears a stale cached
 * package and reinstalls it from the MacroTemplate folder beside the host executable, while
 * SetupDotNetSDKVersion pins that folder to an installed major-8 SDK. Build and Edit are
 * MacroModule extensions that call the CLI and the editor.
 */
using Autodesk.Revit.Addin.MacroManagerUI.Exceptions;
using Autodesk.Revit.Addin.MacroManagerUI.Properties;
using Autodesk.Revit.Addin.MacroManagerUI.ViewModel.Enums;
using Autodesk.Revit.DB.Macros;
using System.Diagnostics;
using System.Text;
using System.Windows;

namespace Autodesk.Revit.Addin.MacroManagerUI.Utilities;

/// <summary>
/// Provides utility methods that used for macro management including checking if .NET SDK or code editor installed, loading template, create macro projects etc.
/// </summary>
public static class MacroUtility
{
    /// <summary>
    /// Set once by the static constructor to the "MacroTemplate" folder next to the running
    /// process's main module; the template package and global.json are read and written there.
    /// </summary>
    private static readonly string MacroTemplatePath;
    private const string EnvVarsPath = "Path";

    /// <summary>
    /// Initializes static members of the <see cref="MacroUtility"/> class.
    /// </summary>
    static MacroUtility()
    {
        // Any failure while reading the main module path is caught here, because an exception
        // escaping a static constructor would make every member of this class throw
        // TypeInitializationException.
        try
        {
            var fileInfo = new System.IO.FileInfo(Process.GetCurrentProcess().MainModule.FileName);
            MacroTemplatePath = Path.Combine(fileInfo.Directory.ToString(), "MacroTemplate");
        }
        catch
        {
            MacroTemplatePath = "";
        }
    }

    /// <summary>
    /// Selects which tool ExecuteCommand launches and which file name GetValidPath requires
    /// ("dotnet" or "code").
    /// </summary>
    private enum MacroExtenalCommand
    {
        SDK,
        IDE
    }

    /// <summary>
    /// Returns without starting anything when the needed tool path fails validation, so callers
    /// that collect output see no callback at all. With the default waitTime of -1 the method does
    /// not wait for exit. Passing getOutput turns on stdout redirection, and ReadToEnd then blocks
    /// until the child closes its output.
    /// </summary>
    private static void ExecuteCommand(MacroExtenalCommand command, string args, int waitTime = -1, Action<string> getOutput = null, string workingDir = null)
    {
        var process = new Process();
        process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        process.StartInfo.FileName = "cmd.exe";
        process.StartInfo.RedirectStandardOutput = getOutput != null;
        process.StartInfo.CreateNoWindow = true;
        var binFile = string.Empty;
        switch (command)
        {
            case MacroExtenalCommand.SDK:
                var sdkPath = GetValidPath(Properties.Settings.Default.DotNetSDKBin, MacroUtility.MacroExtenalCommand.SDK);
                if (!File.Exists(sdkPath))
                    return;
                binFile = sdkPath;
                process.StartInfo.Environment[EnvVarsPath] = Path.GetDirectoryName(sdkPath) + ";" + LatestPathEnvironmentVariable;
                break;
            case MacroExtenalCommand.IDE:
                // The IDE case also requires a valid dotnet, and places its folder ahead of the
                // editor folder on the child PATH.
                var dotnetPath = GetValidPath(Properties.Settings.Default.DotNetSDKBin, MacroUtility.MacroExtenalCommand.SDK);
                var vscodePath = GetValidPath(Properties.Settings.Default.VSCodeBin, MacroUtility.MacroExtenalCommand.IDE);
                if (!File.Exists(dotnetPath) || !File.Exists(vscodePath))
                    return;
                binFile = vscodePath;
                process.StartInfo.Environment[EnvVarsPath] = Path.GetDirectoryName(dotnetPath) + ";" + Path.GetDirectoryName(vscodePath) + ";" + LatestPathEnvironmentVariable;
                break;
            default:
                return;
        }

        // cmd /C strips one outer pair of quotes, so the whole command is wrapped in an extra pair
        // to keep a quoted tool path intact, e.g. /C ""C:\sdk\dotnet.exe" new list".
        process.StartInfo.Arguments = $"/C \"\"{binFile}\" {args}\"";
        // Directory.Exists returns false for null, so omitting workingDir keeps the default
        // working directory.
        if (Directory.Exists(workingDir))
        {
            process.StartInfo.WorkingDirectory = workingDir;
        }

        _ = process.Start();
        getOutput?.Invoke(process.StandardOutput.ReadToEnd());
        // A timeout is not reported; the method returns whether or not the process has exited.
        if (waitTime > 0)
        {
            _ = process.WaitForExit(waitTime);
        }
    }

    /// <summary>
    /// Gets the local installed path for the macro template.
    /// </summary>
    /// <value>
    /// The local installed path for the macro template.
    /// </value>
    internal static string MacroTemplateLocalFileFullName =>
        Path.Combine(Environment.GetEnvironmentVariable("USERPROFILE"),
            ".templateengine", "packages", Consts.MacroTemplateFileName) ?? "";

    /// <summary>
    /// Counts the template as installed only if `dotnet new list` names it and reports no scan
    /// failure for the cached package. If the SDK path is invalid the callback never runs and the
    /// result stays false.
    /// </summary>
    private static bool IsMacroTemplateInstalled()
    {
        bool isInstalled = false;
        ExecuteCommand(MacroExtenalCommand.SDK, "new list", 10000, (stdout) =>
        {
            isInstalled = !stdout.Contains($"Failed to scan {MacroTemplateLocalFileFullName}") &&
                           stdout.Contains(Consts.MacroTemplateName);
        });

        return isInstalled;
    }

    /// <summary>
    /// Accepts a full file path, or a bare name that is then searched on PATH. It returns the path
    /// only if the file exists, is non-empty, and its name without extension equals the expected
    /// tool name, ignoring case. For example "Code.cmd" passes for IDE, while "dotnet-x.exe" fails
    /// for SDK. Otherwise it returns an empty string.
    /// </summary>
    private static string GetValidPath(string path, MacroExtenalCommand command)
    {
        var binFile = command switch
        {
            MacroExtenalCommand.SDK => "dotnet",
            MacroExtenalCommand.IDE => "code",
            _ => string.Empty,
        };
        if (string.IsNullOrWhiteSpace(path))
        {
            return string.Empty;
        }

        if (!File.Exists(path))
        {
            path = SearchPath(path);
        }

        if (!File.Exists(path))
        {
            return string.Empty;
        }

        var fileInfo = new System.IO.FileInfo(path);
        if (string.Compare(System.IO.Path.GetFileNameWithoutExtension(fileInfo.Name), binFile, true) == 0 &&
                fileInfo.Length != 0)
        {
            return path;
        }

        return string.Empty;
    }

    /// <summary>
    /// Search a bin file in the latest environment path variables.
    /// </summary>
    /// <remarks>
    /// We need this method because maybe current process is not updated with latest environment path.
    /// </remarks>
    /// <param name="binFile">The file name.</param>
    /// <returns>The full path to exe if found otherwise returns empty.</returns>
    internal static string SearchPath(string binFile)
    {
        string path = null;
        var pathEnv = LatestPathEnvironmentVariable;
        if (!string.IsNullOrEmpty(pathEnv))
        {
            // The first PATH entry containing the file wins, and entries are tried in machine,
            // user, then process order.
            path = pathEnv.Split(';').FirstOrDefault(path => File.Exists(Path.Combine(path, binFile)));
        }

        return path == null ? string.Empty : Path.Combine(path, binFile);
    }

    internal static void CreateProject(string projectFolder)
    {
        // Waits up to 60 seconds for project generation.
        ExecuteCommand(MacroExtenalCommand.SDK,
            $"new \"{Consts.MacroTemplateName}\" -o \"{projectFolder}\"", 60000);
    }

    /// <summary>
    /// Determines whether VSCode is installed.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if VSCode is installed; otherwise, <c>false</c>.
    /// </returns>
    internal static bool IsVSCodeInstalled(string path)
    {
        return !string.IsNullOrEmpty(GetValidPath(path, MacroExtenalCommand.IDE));
    }

    /// <summary>
    /// Determines whether .NET SDK installed.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if .NET SDK installed; otherwise, <c>false</c>.
    /// </returns>
    internal static bool IsDotNetSDKInstalled(string path)
    {
        return IsDotNetSDKInstalled(out _, path);
    }

    /// <summary>
    /// Unlike GetValidPath, applies no file name or size check; it prefers the settings file and
    /// otherwise searches PATH for the default binary.
    /// </summary>
    internal static string GetPath(string currentSetting, string defaultBin)
    {
        if (File.Exists(currentSetting)) return currentSetting;

        return SearchPath(defaultBin);
    }

    internal static bool IsDotNetSDKInstalled(out string strVersion, string path)
    {
        strVersion = string.Empty;
        var dotnetPathInSettings = GetPath(path, Consts.DefaultDotNETBin);
        if (string.IsNullOrEmpty(dotnetPathInSettings))
        {
            return false;
        }

        // The SDK versions installed beside the dotnet executable are subfolders of "sdk", each
        // named after its version.
        var sdkVersionRootPath = Path.Combine(Path.GetDirectoryName(dotnetPathInSettings), "sdk");
        if (!Directory.Exists(sdkVersionRootPath))
        {
            return false;
        }

        var list = Directory.GetDirectories(sdkVersionRootPath);
        // Folders are sorted in descending text order, and the first one whose name parses as a
        // major-8 version is chosen. For example, with 7.0.400, 8.0.100 and 8.0.204, the folder
        // 8.0.204 is picked. strVersion holds the full folder path, so callers take
        // Path.GetFileName of it to get the version.
        foreach (var dir in list.Where(v => !string.IsNullOrEmpty(v)).OrderByDescending(v => v))
        {
            if (Version.TryParse(System.IO.Path.GetFileName(dir), out Version v) && v.Major == 8)
            {
                strVersion = dir;
                // The result also depends on the original path passing GetValidPath. strVersion is
                // already set even when this returns false.
                return !string.IsNullOrEmpty(GetValidPath(path, MacroExtenalCommand.SDK));
            }
        }

        return false;
    }

    /// <summary>
    /// Creates the template folder if needed. If a major-8 SDK is found, it writes a global.json
    /// there pinning that version; otherwise it deletes any existing global.json so no pin remains.
    /// </summary>
    internal static void SetupDotNetSDKVersion()
    {
        if (!System.IO.Directory.Exists(MacroTemplatePath))
        {
            System.IO.Directory.CreateDirectory(MacroTemplatePath);
        }

        if (MacroUtility.IsDotNetSDKInstalled(out string strVersion, Properties.Settings.Default.DotNetSDKBin))
        {
            MacroUtility.ExecuteCommand(MacroExtenalCommand.SDK, $"new globaljson --sdk-version {Path.GetFileName(strVersion)} --force", 30000, null, MacroTemplatePath);
            return;
        }

        var globalJson = Path.Combine(MacroTemplatePath, "global.json");
        if (File.Exists(globalJson))
        {
            File.Delete(globalJson);
        }
    }

    /// <summary>
    /// Starts the build without waiting or reading output, so the caller gets no result or error
    /// from it. A null module or missing project file makes this a no-op.
    /// </summary>
    internal static void Build(this MacroModule module)
    {
        if (module is null || !File.Exists(module.ProjectFileName))
        {
            return;
        }

        ExecuteCommand(MacroExtenalCommand.SDK, $"build \"{module.ProjectFileName}\"");
    }

    /// <summary>
    /// Read fresh on every call, so tools added to PATH after the host started can still be found.
    /// It joins the machine, user and process values with ';'.
    /// </summary>
    internal static string LatestPathEnvironmentVariable
    {
        get
        {
            return $"{Environment.GetEnvironmentVariable(EnvVarsPath, EnvironmentVariableTarget.Machine)};{Environment.GetEnvironmentVariable(EnvVarsPath, EnvironmentVariableTarget.User)};{Environment.GetEnvironmentVariable(EnvVarsPath, EnvironmentVariableTarget.Process)}";
        }
    }

    /// <summary>
    /// A null module is ignored. An empty or missing project path throws
    /// ProjectFileMissingException. The editor is launched on an unawaited thread-pool task, and
    /// without a usable source file it opens only the project folder.
    /// </summary>
    internal static void Edit(this MacroModule module)
    {
        if (module is null)
        {
            return;
        }

        if (string.IsNullOrEmpty(module.ProjectFileName))
        {
            throw new ProjectFileMissingException(Resources.String_EditProjectFailedInstructions);
        }

        var projectFileInfo = new System.IO.FileInfo(module.ProjectFileName);
        if (!projectFileInfo.Exists)
        {
            throw new ProjectFileMissingException(Resources.String_EditProjectFailedInstructions);
        }

        if (string.IsNullOrEmpty(module.SourceFile) || !File.Exists(module.SourceFile))
        {
            Task.Run(() =>
            {
                // Launch the project folder in VS code directly.
                MacroUtility.ExecuteCommand(MacroExtenalCommand.IDE, $"\"{projectFileInfo.Directory}\"");
            });
            return;
        }

        // Opens the project folder together with the source file.
        Task.Run(() =>
        {
            // Launch the code file to be edited in VS code.
            MacroUtility.ExecuteCommand(MacroExtenalCommand.IDE, $"\"{projectFileInfo.Directory}\" \"{module.SourceFile}\"");
        });
    }

    /// <summary>
    /// Installs the .nupkg from the template folder. It succeeds only if the CLI output lacks
    /// "&lt;path&gt; is not supported" and the package then appears in the user's template cache.
    /// </summary>
    public static bool ExecuteInstallMacroTemplate()
    {
        bool? isCorrupt = false;
        var templateNupkgPath = Path.Combine(MacroTemplatePath, Consts.MacroTemplateFileName);
        StringBuilder failMsgBuilder = new();
        failMsgBuilder.Append(templateNupkgPath);
        failMsgBuilder.Append(" is not supported");
        MacroUtility.ExecuteCommand(MacroExtenalCommand.SDK, $"new install \"{templateNupkgPath}\"", 5000, (stdout) => isCorrupt = stdout.Contains(failMsgBuilder.ToString()));
        return !(isCorrupt is true) && File.Exists(MacroTemplateLocalFileFullName);
    }

    private static void ExecuteUninstallMacroTemplate()
    {
        MacroUtility.ExecuteCommand(MacroExtenalCommand.SDK, $"new uninstall \"{Consts.MacroTemplateName}\"", 5000);
    }

    /// <summary>
    /// Three paths lead to a result. If the template is unlisted, the .nupkg must exist; any cached
    /// copy is uninstalled and deleted, then the template is installed. If it is listed and cached,
    /// this returns true without running the CLI. If it is listed but not cached, the stale
    /// registration is uninstalled and the template is reinstalled.
    /// </summary>
    internal static bool InstallMacroTemplate()
    {
        var templateNupkgPath = Path.Combine(MacroTemplatePath, Consts.MacroTemplateFileName);
        if (!IsMacroTemplateInstalled())
        {
            if (!File.Exists(templateNupkgPath))
            {
                return false;
            }

            if (File.Exists(MacroTemplateLocalFileFullName))
            {
                ExecuteUninstallMacroTemplate();
            }

            try
            {
                // Uninstall may leave the cached file behind, so it is deleted directly, and a
                // failed delete aborts with false.
                if (File.Exists(MacroTemplateLocalFileFullName))
                {
                    File.Delete(MacroTemplateLocalFileFullName);
                }
            }
            catch
            {
                return false;
            }

            return ExecuteInstallMacroTemplate();
        }

        if (File.Exists(MacroTemplateLocalFileFullName))
        {
            return true;
        }

        ExecuteUninstallMacroTemplate();

        if (!File.Exists(templateNupkgPath))
        {
            return false;
        }

        return ExecuteInstallMacroTemplate();
    }
}
