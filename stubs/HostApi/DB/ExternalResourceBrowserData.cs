// Stand-in for the host's API: one folder of an external resource server as the host's browse dialog shows it; the
// server fills in the subfolders and resources.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ExternalResourceBrowserData
    {
        private readonly ExternalResourceMatchOptions m_matchOptions;

        /// <summary>Stand-in plumbing: the host browses a folder for resources of a type.</summary>
        public ExternalResourceBrowserData(string folderPath, ExternalResourceType resourceType)
        {
            FolderPath = folderPath;
            m_matchOptions = new ExternalResourceMatchOptions(resourceType);
        }

        public string FolderPath { get; }

        /// <summary>Stand-in plumbing: the subfolders added, by name, with their icon paths (null for none).</summary>
        public IDictionary<string, string> SubFolders { get; } = new Dictionary<string, string>();

        /// <summary>Stand-in plumbing: the resources added, by name, with their version and reference keys.</summary>
        public IDictionary<string, (string Version, IDictionary<string, string> ReferenceInformation)> Resources { get; } =
            new Dictionary<string, (string, IDictionary<string, string>)>();

        public ExternalResourceMatchOptions GetMatchOptions() => m_matchOptions;

        public void AddSubFolder(string name) => AddSubFolder(name, null);

        public void AddSubFolder(string name, string iconPath)
        {
            if (SubFolders.ContainsKey(name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException($"The folder '{name}' was already added.");
            }
            SubFolders.Add(name, iconPath);
        }

        public void AddResource(string name, IDictionary<string, string> referenceInformation) => AddResource(name, string.Empty, referenceInformation);

        public void AddResource(string name, string version, IDictionary<string, string> referenceInformation)
        {
            if (Resources.ContainsKey(name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException($"The resource '{name}' was already added.");
            }
            Resources.Add(name, (version, new Dictionary<string, string>(referenceInformation)));
        }
    }
}
