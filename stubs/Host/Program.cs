// Stand-in for the host CAD program: its start.
//   Host.exe [--addins FOLDER] [--debug MODE] [--journal JOURNAL.txt] [--playback JOURNAL.txt] [--model MODEL.json] [--save OUT.json] [JOB ...]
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
