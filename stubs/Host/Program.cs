// Stand-in for the host CAD program: its start.
//   Host.exe [--addins FOLDER] [--debug MODE] [--ini SECTION.KEY=VALUE] [--user NAME] [--journal JOURNAL.txt] [--playback JOURNAL.txt] [--model MODEL.json] [--save OUT.json] [JOB ...]
// A job is a host command id that an add-in binds (ID_...), or the name or class of a manifest command.
using System;
using System.Collections.Generic;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var folder = HostSession.AddInsFolder;
            string model = null;
            string save = null;
            string playback = null;
            var jobs = new List<string>();
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--addins": folder = args[++i]; break;
                    case "--model": model = args[++i]; break;
                    // A debug mode of the host set for this run, as its debug settings would.
                    case "--debug": Autodesk.Revit.ApplicationServices.Application.DebugModes.Add(args[++i]); break;
                    // A string of the host's ini file for the run ("--ini Section.Key=value"), as its ini file would hold it.
                    case "--ini":
                        var ini = args[++i].Split(new[] { '=' }, 2);
                        var key = ini[0].Split(new[] { '.' }, 2);
                        Autodesk.Revit.ApplicationServices.Application.WriteRevitIniString(key[0], key[1], ini.Length > 1 ? ini[1] : string.Empty);
                        break;
                    // The user whom the host's sign-in dialog signs in for the run; with none named the dialog is cancelled.
                    case "--user": Autodesk.Revit.AdWebServicesBaseUI.User = args[++i]; break;
                    case "--save": save = args[++i]; break;
                    case "--journal": Autodesk.Revit.ApplicationServices.Journal.FilePath = args[++i]; break;
                    case "--playback": playback = args[++i]; break;
                    default: jobs.Add(args[i]); break;
                }
            }
            using (var session = new HostSession(Console.Out))
            {
                session.LoadAddIns(folder);
                if (playback != null)
                {
                    JournalPlayback.Play(playback, folder, Console.Out);
                }
                else
                {
                    JournalPlayback.Start(folder, Console.Out);
                }
                if (model == null)
                {
                    return 0;
                }
                session.Open(ModelFile.Load(model));
                foreach (var job in jobs)
                {
                    session.Run(job);
                }
                session.Save(save);
            }
            return 0;
        }
    }
}
