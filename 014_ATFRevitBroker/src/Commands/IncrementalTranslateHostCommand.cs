/*
 * Validates a Revit input, an .atfxz output path and an existing .sss snapshot stream file,
 * collects optional ViewId, ModelSettings, ATFMajorVersion and progress switches, and on execution
 * asks the host proxy to translate incrementally. A false result from the proxy is turned into
 * TranslationFailedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ATFRevitGrpcInterface;

namespace ATFRevitBroker.Commands
{
    // Broker "IncrementalTranslate" command implementation. Invokes "RceProxy" 
    // to translate RVT to ATF(z) incrementally, e.g. applying changes from snapshot stream.
    //
    [CancellableCommand]
    internal sealed class IncrementalTranslateHostCommand : HostCommand
    {
        #region class methods & properties
        private string SnapshotStreamFileName { get; set; }

        public IncrementalTranslateHostCommand(List<string> args) : base(args)
        {
            // The three positional arguments come first; switches start at index 3.
            if (Args.Count < 3)
                throw new System.ArgumentOutOfRangeException("Args", "Revit file name, output file name and snapshot stream file name were expected.");

            // extract Revit file
            ExtractRevitFileName(Args[0]);

            // extract output file
            OutputFileName = Args[1];

            // validate output file extension
            ValidateFileNameExtension(OutputFileName, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".atfxz" });

            // extract Sss file name
            SnapshotStreamFileName = Args[2];

            // Unlike the output, which only needs its extension, the snapshot stream must also
            // exist on disk.
            ValidateFileNameExtension(SnapshotStreamFileName, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".sss" });

            if (false == File.Exists(SnapshotStreamFileName))
                throw new System.IO.FileNotFoundException("Cannot find file '" + SnapshotStreamFileName + "'.");

            // extract options
            IDictionary<string, string> optionals = ProcessOptionalArguments(Args, 3);

            // extract 'ProgressStyle'
            ExtractProgress(optionals);

            // extract view id
            optionals.TryGetValue("ViewId", out m_ViewId);

            // extract serialized model settings
            optionals.TryGetValue("ModelSettings", out m_SerializedServiceSettingsFileName);
            // Missing ModelSettings and ATFMajorVersion switches become empty strings, while a
            // missing ViewId stays null.
            if (m_SerializedServiceSettingsFileName == null)
                m_SerializedServiceSettingsFileName = String.Empty;

            // extract atf major version
            optionals.TryGetValue("ATFMajorVersion", out m_atfMajorVersion);
            if (m_atfMajorVersion == null)
                m_atfMajorVersion = String.Empty;
        }

        public override void ExecuteCommand()
        {
            // Progress lines go through ConsoleWriteLine, so a missing Progress switch, which
            // means Quiet, suppresses them.
            ConsoleWriteLine("Translating " + Path.GetFileName(RevitFileName) + " -> " + Path.GetFileName(OutputFileName));
            bool translated = RceProxy.IncrementalTranslate(RevitFileName, OutputFileName, m_ViewId, SnapshotStreamFileName, m_SerializedServiceSettingsFileName, m_atfMajorVersion);
            // The closing line is printed only after a successful translation.
            if (!translated)
                throw new TranslationFailedException();
            ConsoleWriteLine("Translated to " + Path.GetFileName(OutputFileName));
        }
        #endregion

        #region private methods & properties
        private string m_SerializedServiceSettingsFileName;
        private string m_atfMajorVersion;
        #endregion
    }
}
