/*
 * Validates the arguments of a family-creation request in the constructor and, on execution, hands
 * the output path, the DWG or SAT source, the XML options file and a metric flag to the host proxy
 * in one call. Positional order is fixed: output, then source, then options, then any optional
 * switches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ATFRevitGrpcInterface;

namespace ATFRevitBroker.Commands
{
    // Broker "CreateRfa" command implementation. Invokes "RceProxy" to
    // create family rvt document.
    //
    internal class CreateRfaHostCommand : HostCommand
    {
        public CreateRfaHostCommand(List<string> args) : base(args)
        {
            if (Args.Count < 3)
                throw new System.ArgumentOutOfRangeException("Args", "Rfa(Ifc), dwg(sat), and options file names are expected.");

            // extract output file
            m_outputFile = Args[0];
            // Only the extension is checked here; the output file need not exist yet, unlike the
            // two input files below.
            ValidateFileNameExtension(m_outputFile, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".rfa", ".ifc" });

            // extract source dwg/sat file
            m_cadFile = Args[1];
            ValidateFileNameExtension(m_cadFile, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".dwg", ".sat" });
            if (!File.Exists(m_cadFile))
                throw new System.IO.FileNotFoundException("Cannot find '" + m_cadFile + "'.");

            // extract IFC options file
            m_optionsFile = Args[2];
            ValidateFileNameExtension(m_optionsFile, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".xml" });
            if (!File.Exists(m_optionsFile))
                throw new System.IO.FileNotFoundException("Cannot find '" + m_optionsFile + "'.");

            // Switches start at index 3; without a Metric switch the flag stays false.
            IDictionary<string, string> optionals = ProcessOptionalArguments(Args, 3);

            {
                string useMetric;
                if (optionals.TryGetValue("Metric", out useMetric))
                {
                    // Any Metric value turns metric units on, including a bare "-Metric" whose
                    // value is empty; only "false" or "0", in any case, turn it off again.
                    m_UseMetricUnits = true;

                    if (string.Equals(useMetric, false.ToString(), StringComparison.OrdinalIgnoreCase) || //< typed string
                        string.Equals(useMetric, "0", StringComparison.OrdinalIgnoreCase))
                    {
                        m_UseMetricUnits = false;
                    }
                }
            }
        }

        public override void ExecuteCommand()
        {
            RceProxy.CreateRfaFile(m_outputFile, m_cadFile, m_optionsFile, m_UseMetricUnits);
        }

        private readonly string m_outputFile;
        private readonly string m_cadFile;
        private readonly string m_optionsFile;
        private readonly bool m_UseMetricUnits;
    }
}
