/*
 * Prints the broker's fixed help page to standard output: each command gets a starred syntax line
 * with its positional arguments and slash switches, then an indented line saying what it does. No
 * arguments are read and no RceProxy call is made, so this text has to be updated by hand whenever
 * a command's parsing changes.
 */
using System;
using System.Collections.Generic;

namespace ATFRevitBroker.Commands
{
    // ReSharper disable once ClassNeverInstantiated.Global
    [HostNotRequired]
    internal sealed class UsageCommand : HostCommand
    {
        /// <summary>
        /// Arguments go to the base unchecked, and this class never reads them.
        /// </summary>
        public UsageCommand(List<string> args) : base(args)
        {
        }

        public override void ExecuteCommand()
        {
            // ReSharper disable StringLiteralTypo
            Console.WriteLine("Usage:");
            // Each entry is two lines, the starred syntax line and then an indented description,
            // so keep that pairing when adding a command.
            Console.WriteLine("* HELP");
            Console.WriteLine("     Prints this page");
            // Brackets mark optional parts, and switches use the /NAME=value form, for example
            // /TIMEOUT=hh:mm:ss.
            Console.WriteLine("* INIT path_to_RCE [/PID=pid] [/LANGUAGE=lcid] [/TIMEOUT=hh:mm:ss]");
            Console.WriteLine("     Initializes RCE");
            Console.WriteLine("* OPEN file.rvt [/PROGRESS]");
            Console.WriteLine("     Opens Revit file");
            Console.WriteLine("* CREATE3DVIEW file.rvt viewName [/PROGRESS]");
            Console.WriteLine("     Creates new 3D View");
            Console.WriteLine("* VIEWS file.rvt views.xml [/PROGRESS]");
            Console.WriteLine("     Writes the available 3D views to .xml file");
            // /ViewId is unbracketed here, so IMAGE needs it, while TRANSLATE below shows it as
            // optional.
            Console.WriteLine("* IMAGE file.rvt file.jpg /ViewId=viewId [/PROGRESS]");
            Console.WriteLine("     Creates JPG image of the view in the Revit file");
            Console.WriteLine("* TRANSLATE file.rvt file.atfxz [/ViewId=viewId] [/ATFMajorVersion=13] [/PROGRESS]");
            Console.WriteLine("     Translates Revit file");
            // The snapshot stream is a third required positional argument, ahead of the bracketed
            // switches.
            Console.WriteLine("* INCREMENTALTRANSLATE file.rvt file.atfxz snapshotstream.sss [/ModelSettings=modelsettings.atfxsettings] [/ViewId=viewId] [/ATFMajorVersion=13] [/PROGRESS]");
            Console.WriteLine("     Re-translates Revit file");
            Console.WriteLine("* CLOSE file.rvt");
            Console.WriteLine("     Closes Revit file");
            Console.WriteLine("* INFO  file.rvt info.xml [/PROGRESS]");
            Console.WriteLine("     Writes file statistics to .xml file");
            Console.WriteLine("* REFERENCES file.rvt info.xml");
            Console.WriteLine("     Writes file references info to .xml file");
            // Matches ViewInfoHostCommand, which rejects fewer than three arguments (file, xml and
            // view id) and reads switches from the fourth argument on.
            Console.WriteLine("* VIEWINFO  file.rvt info.xml /ViewId=viewId [/PROGRESS]");
            Console.WriteLine("     Writes 3D view info (elements count, categories) to .xml file");
            Console.WriteLine("* EXCLUDECATEGORIES  file.rvt input.xml /ViewId=viewId [/PROGRESS]");
            Console.WriteLine("     Creates 3DView with the whole categories hidden");
            Console.WriteLine("* CREATERVT file.rvt input.atfxz [/Template=template.rte] [/Metric] [/DirectShapeCreationMode=1] [/Guid={guid}]");
            Console.WriteLine("     Creates Revit file from ATF file set");
            Console.WriteLine("* UPDATERVT file.rvt input.atfxz [/DirectShapeCreationMode=1] [/Guid={guid}]");
            Console.WriteLine("     Updates Revit file from ATF file set");
            Console.WriteLine("* GETTRANSLATIONINFO file.rvt translationInfo.xml [/Expanded]");
            Console.WriteLine("     Saves translation info (snapshot, settings, versions) into translationInfo.xml");
            Console.WriteLine("* CREATERFA file.[rfa|ifc] input.[dwg|sat] options.xml [/Metric]");
            Console.WriteLine("     Creates Revit family file or IFC file from 3D DWG or SAT file");
            // The pipe lists alternatives, so /Version takes one of the two values shown.
            Console.WriteLine("* CREATEIFC file.rvt file.ifc /Version=IFC2x3|IFC4x3");
            Console.WriteLine("     Exports Revit file to IFC file, of the specified version");
            Console.WriteLine("* GETCOORDINATES file.[rvt|rte] info.xml");
            Console.WriteLine("     Writes positioning info from the Revit document to .xml file");
            Console.WriteLine("* GETPARAMETERS file.rvt info.xml");
            Console.WriteLine("     Writes  parameters of the Revit document to .xml file");
            // VersionHostCommand reads the xml name only when an argument is given, which is what
            // the brackets reflect.
            Console.WriteLine("* VERSION [translationInfo.xml]");
            Console.WriteLine("     Reports version of the host + default settings for TranslationInfo, optionally");
            Console.WriteLine("* SHUTDOWN");
            Console.WriteLine("     Closes RCE");
            // ReSharper restore StringLiteralTypo
        }
    }
}
