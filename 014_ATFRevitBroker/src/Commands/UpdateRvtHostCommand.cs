using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ATFRevitGrpcInterface;

namespace ATFRevitBroker.Commands
{
    // Broker "UpdateRvt" command implementation. Invokes "RceProxy" to
    // update an existing Revit file using given ATF file
    //
    [CancellableCommand]
    internal class UpdateRvtHostCommand : HostCommand
    {
        #region class methods & properties
        /// <summary>
        /// The first argument is an existing .rvt file that is updated in place; the second is the
        /// ATF(z) source.
        /// </summary>
        public UpdateRvtHostCommand(List<string> args) : base(args)
        {
            if (Args.Count < 2)
                throw new System.ArgumentOutOfRangeException("Args", "Rvt and Atf(x|z|xz) file names are expected.");

            // extract output file
            // extract extension, is rvt in this case!
            ExtractOutputFileName(Args[0], ".rvt");
            // Unlike CreateRvt, the target file must already exist.
            if (false == File.Exists(OutputFileName))
                throw new System.IO.FileNotFoundException(OutputFileName);

            // extract atf(z) file
            m_AtfzFileName = Args[1];
            ValidateFileNameExtension(m_AtfzFileName, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".atfz", ".atfx", ".atfxz" });
            if (!File.Exists(m_AtfzFileName))
                throw new System.IO.FileNotFoundException("Cannot find '" + m_AtfzFileName + "'.");

            IDictionary<string, string> optionals = ProcessOptionalArguments(Args, 2);

            // extract Direct Shape marker
            string directShapesGuid;
            // An invalid GUID is silently ignored and leaves Guid.Empty.
            if (optionals.TryGetValue("Guid", out directShapesGuid))
            {
                // ignore invalid guid: no conversion
                Guid.TryParse(directShapesGuid, out m_DirectShapesMarker);
            }

            // extract Direct Shape Creation mode
            string shapeCreationMode;
            if (optionals.TryGetValue("DirectShapeCreationMode", out shapeCreationMode))
            {
                // Same mapping as CreateRvt: "0" is OneElement, "1" is TopLevelComponents, "2" is not
                // implemented and anything else throws. The default is TopLevelComponents.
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
        }

        public override void ExecuteCommand()
        {
            RceProxy.UpdateRvtFile(OutputFileName, m_AtfzFileName, m_DirectShapeCreationMode, m_DirectShapesMarker);
        }
        #endregion

        #region private methods & properties
        private readonly string m_AtfzFileName;
        private readonly Guid m_DirectShapesMarker;
        private readonly ATFRevitGrpcInterface.DirectShapeCreationMode m_DirectShapeCreationMode
            = ATFRevitGrpcInterface.DirectShapeCreationMode.TopLevelComponents;
        #endregion
    }
}
