/*
 * Starts the RCE host process, or adopts one already running from this broker's directory.
 * StartHost first looks for a live host whose executable sits in the broker's directory. If one is
 * found, it goes to the signature check and only an unstarted placeholder is stored. Otherwise the
 * executable beside this assembly is checked and launched hidden with its output redirected.
 * StartHost then blocks until the output handler sets the shared static ready flag or the host
 * exits.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using ATFRevitGrpcInterface;

namespace ATFRevitBroker
{
  /// <summary>
  /// This class encapsulates how the ATFRevitRCEHost.exe is installed
  /// </summary>
  internal sealed class RceHostExe : Process
  {
    #region Private Fields
    /// <summary>
    /// Set on the host's output thread on READY. and polled by WaitInitializationDone.
    /// </summary>
    private static bool m_bProcessInitialized;
    #endregion

    private RceHostExe()
    { }

    /// <summary>
    /// Creates the user designated host using a custom exe
    /// </summary>
    private RceHostExe(string exe, string rcePath, int hostPID, int lcid, long totalSeconds)
    {
      // For example, rcePath C:\r e\a.rce, hostPID 42, lcid 1033 and totalSeconds 60 give "C:\r
      // e\a.rce" 42 1033 60; the quotes keep a path with spaces as one argument.
      var arguments = $"\"{rcePath}\" {hostPID} {lcid} {totalSeconds}";
      StartInfo = new ProcessStartInfo(exe, arguments)
      {
        UseShellExecute = false,
        WindowStyle = ProcessWindowStyle.Hidden,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
        CreateNoWindow = true
      };
    }

    internal static void StartHost(string rcePath, int hostPID, int lcid, long totalSeconds)
    {
      var connectToRunningHost = ConnectToRunningHost();
      if (connectToRunningHost is null)
      {
        var exe = FindExe();
        SignatureValidator.Check(exe);
        Instance = new RceHostExe(exe, rcePath, hostPID, lcid, totalSeconds);
        // Reset before starting because the flag is static and may still be true from an earlier
        // start.
        m_bProcessInitialized = false;
        Instance.Start();
        // Handlers attached after Start still see every line, because lines are raised only once
        // the Begin...ReadLine calls start reading.
        Instance.OutputDataReceived += OnConsoleOutput;
        Instance.ErrorDataReceived += OnErrorOutput;
        Instance.BeginOutputReadLine();
        Instance.BeginErrorReadLine();
        WaitInitializationDone();
      }
      else
      {
        SignatureValidator.Check(connectToRunningHost);
        Instance = new RceHostExe();
      }
    }

    private static RceHostExe Instance { get; set; }

    private static bool InstanceHasExited
    {
      get
      {
        try
        {
          return Instance.HasExited;
        }
        catch
        {
          // The placeholder has no associated process, so HasExited throws and an adopted host
          // counts as exited here.
          return true;
        }
      }
    }

    private static void WaitInitializationDone()
    {
      while (!m_bProcessInitialized)
      {
        if (InstanceHasExited)
          break;
        // Waits up to 200 ms, returning early if the host exits, then rechecks the flag.
        Instance.WaitForExit(200);
      }
    }

    private static void OnConsoleOutput(object sender, DataReceivedEventArgs e)
    {
      var data = e.Data;
      // Null data marks the end of the stream.
      if (data is null)
        return;
      switch (data)
      {
        // Only an exact, case-sensitive match of the whole line marks the host ready.
        case "READY.":
          m_bProcessInitialized = true;
          Console.WriteLine(data);
          break;
        default:
          Console.WriteLine("RCEHost> " + data);
          break;
      }
    }

    private static void OnErrorOutput(object sender, DataReceivedEventArgs e)
    {
      var data = e.Data;
      if (data is null)
        return;

      using (TextColor.Red)
        Console.Error.WriteLine("RCEHost> " + data);
    }

    private static Process ConnectToRunningHost()
    {
      var exe = FindExe();
      var exeNameNoExt = Path.GetFileNameWithoutExtension(exe);
      var processes = GetProcessesByName(exeNameNoExt);

      var currentProcess = GetCurrentProcess();
      var currentPath = Path.GetDirectoryName(currentProcess.MainModule.FileName);

      // Now see if the RceHost located where this broker is located is there and up
      foreach (var process in processes)
      {
        // Processes that can't be inspected, for example because access is denied or they exit
        // during the check, are skipped.
        try
        {
          if (process.HasExited)
            continue;
          var otherPath = Path.GetDirectoryName(process.MainModule.FileName);
          if (string.Equals(otherPath, currentPath, StringComparison.OrdinalIgnoreCase))
            return process;
        }
        catch (Win32Exception)
        {
        }
        catch (InvalidOperationException)
        {
        }
      }
      return default;
    }
    /// <summary>
    /// Find the exe for child process
    /// </summary>
    /// <remarks>
    /// Contract with the install for this
    /// </remarks>
    /// <returns>The path to the ATFRevitRCEHost</returns>
    private static string FindExe()
    {
      // The kit contains an ATFRevitRCEHost.exe, always
      var kit = Assembly.GetExecutingAssembly();
      var local = Path.GetDirectoryName(kit.Location);
      return Path.Combine(local, "ATFRevitRCEHost.exe");
    }
  }
}
