/*
 * Starts the RCE host process for an existing RCE folder. The constructor resolves the folder to a
 * full path and validates optional PID, LANGUAGE and TIMEOUT switches; ExecuteCommand prints the
 * caller, language and timeout, then passes them to the host starter. The type is marked
 * HostNotRequired, so SetCancellability skips the ping and process-id registration for it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

using ATFRevitGrpcInterface;
namespace ATFRevitBroker.Commands
{
    // Broker "init" command implementation. Starts the RCE host
    // for the given RCE folder.
    //

    [HostNotRequired]
    internal sealed class RceInitHostCommand : HostCommand
    {
        #region class methods & proprties
        private string RCEPath { get; set; }
        private int? HostPID { get; set; }
        private int? LanguageId { get; set; }
        private TimeSpan ProcessingTimeout { get; set; }

        public RceInitHostCommand(List<string> args) : base(args)
        {
            if (Args.Count == 0)
                throw new System.ArgumentOutOfRangeException("Args", "path_to_RCE was expected for INIT command.");

            // extract RCE folder
            string RCEPath = Args[0];
            char[] invalidPathChar = Path.GetInvalidPathChars();
            // Trailing characters that are invalid in paths are trimmed before the folder is
            // checked.
            RCEPath = RCEPath.TrimEnd(invalidPathChar);
            var dirInfo = new DirectoryInfo(RCEPath);
            if (false == dirInfo.Exists)
                throw new DirectoryNotFoundException("Cannot find '" + RCEPath + "'");
            // The property is set before the switches are read because ValidateLanguage looks the
            // language up under this folder.
            this.RCEPath = dirInfo.FullName;

            IDictionary<string, string> opts = ProcessOptionalArguments(Args, 1);

            // extract 'PID'
            string pid;
            // Switch names match in any case, so "-pid" and "-PID" are the same.
            if (opts.TryGetValue("PID", out pid))
                HostPID = ValidatePid(pid);

            // extract 'Language'
            string langId;
            if (opts.TryGetValue("LANGUAGE", out langId))
                LanguageId = ValidateLanguage(langId);

            // extract 'Timeout'
            string timeout;
            if (opts.TryGetValue("TIMEOUT", out timeout))
                ProcessingTimeout = ValidateTimeout(timeout);
        }

        private static TimeSpan ValidateTimeout(string timeout)
        {
            TimeSpan result;
            // TimeSpan parsing reads "1:30" as one hour thirty minutes; "0:0:05" parses but is
            // under the 10-second minimum and throws.
            bool valid = TimeSpan.TryParse(timeout, out result);
            if (false == valid)
                throw new System.ArgumentOutOfRangeException("timeout", "Allowed format for timeout is 'hh:mm[:ss]]'");
            if (result < TimeSpan.FromSeconds(10))
                throw new System.ArgumentOutOfRangeException("timeout", $"Minimal timeout, seconds: {10}");

            return result;
        }

        private int? ValidateLanguage(string language)
        {
            int? id = Utilities.FindLanguage(RCEPath, language);
            if (null == id)
                throw new System.InvalidOperationException("Not supported language '" + language + "'.");

            return id;
        }

        private int? ValidatePid(string pid)
        {
            int? id = Utilities.FindProcess(pid);
            if (null == id)
                throw new System.InvalidOperationException("Process with id=" + pid + " is not running.");

            return id;
        }

        public override void ExecuteCommand()
        {
            Console.WriteLine("Initializing RCE ...");

            using (TextColor.Yellow)
            {
                Console.WriteLine("Caller:   " + ExtractCaller());
                Console.WriteLine("Language: " + ExtractLanguage());
                Console.WriteLine($"Timeout:  {ProcessingTimeout}");
            }

            // Absent switches reach the host as zeros: no PID or language gives 0, and no TIMEOUT
            // leaves ProcessingTimeout at TimeSpan.Zero, so 0 seconds is passed. Fractional
            // seconds are cut off by the long cast.
            RceHostExe.StartHost(RCEPath, HostPID.GetValueOrDefault(), LanguageId.GetValueOrDefault(), (long)ProcessingTimeout.TotalSeconds);
        }

        private string ExtractCaller()
        {
            if (false == HostPID.HasValue)
                return "Not specified";

            // A null result from the lookup is shown as "Unknown".
            var process = Utilities.FindProcess(HostPID.Value);

            return process?.ProcessName??"Unknown";
        }

        private string ExtractLanguage()
        {
            if (false == LanguageId.HasValue)
                return "Not specified";

            // LanguageId is used as a culture identifier, and the culture's native name is
            // printed.
            var culture = new CultureInfo(LanguageId.Value);
            return culture.NativeName;
        }

        #endregion
    }
}
