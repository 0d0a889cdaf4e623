/*
 * Parses the VIEWINFO arguments (Revit file, .xml output and a view id) and passes them to
 * RceProxy, which writes that view's information to the file.
 */
using System;
using System.Collections.Generic;

namespace ATFRevitBroker.Commands
{
    [CancellableCommand]
    internal class ViewInfoHostCommand : HostCommand
    {
        public ViewInfoHostCommand(List<string> args) : base(args)
        {
            // Fewer than three arguments, or a blank view id, fail here in the constructor before
            // any remote call.
            if (Args.Count < 3)
            {
                throw new ArgumentOutOfRangeException("Args", "Revit file name, xml file name, and viewId were expected.");
            }

            ExtractRevitFileName(Args[0]);
            ExtractOutputFileName(Args[1], ".xml");
            m_ViewId = ExtractViewId(Args[2]);
            if (string.IsNullOrWhiteSpace(m_ViewId))
            {
                throw new ArgumentException("ViewId is empty.", "Args");
            }
            // Switches are read from index 3, after the three positional arguments.
            IDictionary<string, string> optionalArguments = ProcessOptionalArguments(Args, 3);
            ExtractProgress(optionalArguments);
            
        }

        public override void ExecuteCommand()
        {
            RceProxy.CaptureViewInfo(RevitFileName, OutputFileName, m_ViewId);
        }
    }
}
