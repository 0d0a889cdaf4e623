using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ATFRevitGrpcInterface;

namespace ATFRevitBroker.Commands
{
    // Broker "CreateRvt" command implementation. Invokes "RceProxy" to
    // create document revit (document).
    //
    internal class CreateRvtHostCommand : HostCommand
    {
        /// <summary>
        /// Only creates a new file; an existing output path is rejected before any host call.
        /// </summary>
        public CreateRvtHostCommand(List<string> args) : base(args)
        {
            if (Args.Count < 2)
                throw new System.ArgumentOutOfRangeException("Args", "Rvt and Atf(z) file names are expected.");

            // extract output file
            ExtractOutputFileName(Args[0], ".rvt");
            if (File.Exists(OutputFileName))
                // It's OK not to support it since .net has no embedded Revit API
                throw new System.NotImplementedException("Cannot update '" + OutputFileName + "'.");

            // extract atf(z) file
            m_AtfzFileName = Args[1];
            ValidateFileNameExtension(m_AtfzFileName, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".atfz", ".atfx", ".atfxz" });
            if (!File.Exists(m_AtfzFileName))
                throw new System.IO.FileNotFoundException("Cannot find '" + m_AtfzFileName + "'.");

            // Switches start at index 2, after the output file and the ATF(z) file.
            IDictionary<string, string> optionals = ProcessOptionalArguments(Args, 2);

            // extract template
            if (optionals.TryGetValue("Template", out m_TemplateFileName))
            {
                // The template is checked only when "-Template" is given; an empty template name
                // is passed on otherwise.
                ValidateFileNameExtension(m_TemplateFileName, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".rte" });

                if (!File.Exists(m_TemplateFileName))
                    throw new System.IO.FileNotFoundException("Cannot find Revit template '" + m_TemplateFileName + "'.");
            }
            else
            {
                // empty string to use default Revit template
                m_TemplateFileName = string.Empty;
            }

            // extract Metric
            string useMetric; 
            // Same rule as in CreateRfa: present and not "false"/"0" means metric.
            if (optionals.TryGetValue("Metric", out useMetric))
            {
                m_UseMetricUnits = true;

                if (string.Equals(useMetric, false.ToString(), StringComparison.OrdinalIgnoreCase) || //< typed string
                    string.Equals(useMetric, "0", StringComparison.OrdinalIgnoreCase))
                {
                    m_UseMetricUnits = false;
                }
            }

            // extract Direct Shape Creation mode
            string shapeCreationMode;
            if (optionals.TryGetValue("DirectShapeCreationMode", out shapeCreationMode))
            {
                // Matching is exact, so only "0" and "1" are accepted; "2" is rejected as not
                // implemented and anything else as out of range. Without the switch the field
                // keeps its TopLevelComponents default.
                switch (shapeCreationMode)
                {
                    case "0":
                        m_DirectShapeCreationMode = ATFRevitGrpcInterface.DirectShapeCreationMode.OneElement;
                        break;
                    case "1":
                        m_DirectShapeCreationMode = ATFRevitGrpcInterface.DirectShapeCreationMode.TopLevelComponents;
                        break;
                    case "2":
                        throw new NotImplementedException("DirectShapeCreationMode = " + shapeCreationMode);
                    default:
                        throw new ArgumentOutOfRangeException("DirectShapeCreationMode = " + shapeCreationMode);
                }
            }

            // extract Direct Shape marker
            string directShapesGuid;
            // An unparsable value leaves the marker as Guid.Empty instead of failing the command.
            if (optionals.TryGetValue("Guid", out directShapesGuid))
            {
                // ignore invalid guid: no conversion
                Guid.TryParse(directShapesGuid, out m_DirectShapesMarker);
            }
        }

        public override void ExecuteCommand()
        {
            RceProxy.CreateRvtFile(OutputFileName, m_AtfzFileName, m_TemplateFileName, m_UseMetricUnits, m_DirectShapeCreationMode, m_DirectShapesMarker);
        }

        private readonly string m_AtfzFileName;
        private readonly string m_TemplateFileName;
        private readonly bool m_UseMetricUnits;
        private readonly Guid m_DirectShapesMarker;
        private readonly ATFRevitGrpcInterface.DirectShapeCreationMode m_DirectShapeCreationMode 
            = ATFRevitGrpcInterface.DirectShapeCreationMode.TopLevelComponents;
    }
}
