/*
 * Defines the exception raised when the host reports a failed translation, and the command that
 * validates a Revit input and an output path with one of the .atfxz, .sat, .sab, .smt or .smb
 * extensions, then asks the host proxy to translate with an optional view id and ATF major
 * version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ATFRevitGrpcInterface;

namespace ATFRevitBroker.Commands
{
    // Broker "Translate" command implementation. Invokes "RceProxy" to
    // translate RVT to ATF(z).
    //
    /// <summary>
    /// Revit translation failure not caused by Revit termination.
    /// </summary>
    internal sealed class TranslationFailedException : Exception
    {
        public TranslationFailedException()
            : base("Translation failed.")
        {
        }
    }

    /// <summary>
    /// Marked cancellable, so SetCancellability registers this process id with the host.
    /// </summary>
    [CancellableCommand]
    internal sealed class TranslateHostCommand : HostCommand
    {
        #region class methods & properties
        public TranslateHostCommand(List<string> args) : base(args)
        {
            if (Args.Count < 2)
                throw new System.ArgumentOutOfRangeException("Args", "Revit file name and output file name were expected.");

            // extract Revit file
            ExtractRevitFileName(Args[0]);

            // extract output file
            OutputFileName = Args[1];

            // validate output file extension
            ValidateFileNameExtension(OutputFileName, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".atfxz", ".sat", ".sab", ".smt", ".smb" });

            // Switches start at index 2; a missing ViewId leaves the view id null, while a missing
            // ATFMajorVersion becomes an empty string.
            IDictionary<string, string> optionals = ProcessOptionalArguments(Args, 2);

            // extract 'ProgressStyle'
            ExtractProgress(optionals);

            // extract view id
            optionals.TryGetValue("ViewId", out m_ViewId);

            // extract atf major version
            optionals.TryGetValue("ATFMajorVersion", out m_atfMajorVersion);
            if (m_atfMajorVersion == null)
                m_atfMajorVersion = String.Empty;
        }

        public override void ExecuteCommand()
        {
            ConsoleWriteLine("Translating " + Path.GetFileName(RevitFileName) + " -> " + Path.GetFileName(OutputFileName));
            bool translated = RceProxy.Translate(RevitFileName, OutputFileName, m_ViewId, m_atfMajorVersion);
            // A false result from the proxy becomes TranslationFailedException, so the second
            // progress line is printed only on success.
            if (!translated)
                throw new TranslationFailedException();
            ConsoleWriteLine("Translated to " + Path.GetFileName(OutputFileName));
        }
        #endregion

        #region private methods & properties
        private string m_atfMajorVersion;
        #endregion
    }
}
