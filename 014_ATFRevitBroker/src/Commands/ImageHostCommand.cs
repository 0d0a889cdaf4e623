using System;
using System.Collections.Generic;
using System.Linq;

using ATFRevitGrpcInterface;

namespace ATFRevitBroker.Commands
{
    // Broker "image" command implementation. Invokes "RceProxy" to
    // create an image of a view of the Revit document.
    //
    [CancellableCommand]
    internal class ImageHostCommand : HostCommand
    {
        /// <summary>
        /// Arguments are the Revit file, a .jpg output and a "-ViewId=..." switch; further switches
        /// start at index 3.
        /// </summary>
        public ImageHostCommand(List<string> args) : base(args)
        {
            if (Args.Count < 3)
                throw new System.ArgumentOutOfRangeException("Args", "Revit file name, output file name, and viewId were expected.");

            // extract Revit file
            ExtractRevitFileName(Args[0]);

            // extract output image file
            ExtractOutputFileName(Args[1], ".jpg");

            // extract ViewId
            m_ViewId = ExtractViewId(Args[2]);

            IDictionary<string, string> optionals = ProcessOptionalArguments(Args, 3);

            // extract 'ProgressStyle'
            ExtractProgress(optionals);
        }

        public override void ExecuteCommand()
        {
            RceProxy.CreateImage(RevitFileName, OutputFileName, m_ViewId);
        }
    }
}
