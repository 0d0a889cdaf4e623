// Stand-in for the visual programming engine: where it finds its sample graphs and its packages' nodes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dynamo.Core
{
    public class PathManager
    {
        /// <summary>Stand-in plumbing: the engine's own folder (its samples and packages); a test may point it elsewhere.</summary>
        public static string UserDataDirectory { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dynamo", "Dynamo Revit");

        public string SamplesDirectory => Path.Combine(UserDataDirectory, "samples");

        /// <summary>The engine's definitions folder, then each package's folder.</summary>
        public IEnumerable<string> NodeDirectories
        {
            get
            {
                var packages = Path.Combine(UserDataDirectory, "packages");
                return new[] { Path.Combine(UserDataDirectory, "definitions") }
                    .Concat(Directory.Exists(packages) ? Directory.GetDirectories(packages).OrderBy(d => d) : Enumerable.Empty<string>())
                    .ToList();
            }
        }
    }
}
