/*
 * Checks that the Revit file and the categories file exist, and reads the view id and progress
 * switch in the constructor; execution passes the two files and the view id to the host proxy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ATFRevitGrpcInterface;

namespace ATFRevitBroker.Commands
{
    // Broker command implementation. Invokes "RceProxy" to
    // set the categories excluded from a view.
    //
    [CancellableCommand]
    internal sealed class ExcludeCategoriesCommand : HostCommand
    {
        public ExcludeCategoriesCommand(List<string> args) : base(args)
        {
            if (Args.Count < 3)
                throw new System.ArgumentOutOfRangeException("Args", "Revit file name, input.xml, and viewId were expected.");

            // extract Revit file
            ExtractRevitFileName(Args[0]);

            // extract Categories file
            m_categoriesXml = Args[1];
            // Only existence is checked for the categories file; any extension is accepted.
            if (!File.Exists(m_categoriesXml))
                throw new System.IO.FileNotFoundException("Cannot find file '" + m_categoriesXml + "'.");

            // The third argument must be a "-ViewId=..." switch or empty, and an empty one gives
            // an empty view id.
            m_ViewId = ExtractViewId(Args[2]);

            IDictionary<string, string> optionals = ProcessOptionalArguments(Args, 3);

            // extract 'ProgressStyle'
            ExtractProgress(optionals);
        }

        public override void ExecuteCommand()
        {
            RceProxy.SetExcludedCategories(RevitFileName, m_categoriesXml, m_ViewId);
        }

        private string m_categoriesXml;
    }
}
