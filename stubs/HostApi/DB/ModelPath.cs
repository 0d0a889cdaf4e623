// Stand-in for the host's API: the path of a model: a file, a model on a model server, or a model in the cloud.
using System;

namespace Autodesk.Revit.DB
{
    public class ModelPath
    {
        private readonly string m_path;
        private readonly Guid m_projectGuid;
        private readonly Guid m_modelGuid;

        /// <summary>Stand-in plumbing: a path as the model file names it; a cloud model has the GUIDs of its project and model.</summary>
        public ModelPath(string path, bool serverPath = false, bool cloudPath = false, Guid projectGuid = default, Guid modelGuid = default, string region = "")
        {
            m_path = path ?? string.Empty;
            ServerPath = serverPath;
            CloudPath = cloudPath;
            m_projectGuid = projectGuid;
            m_modelGuid = modelGuid;
            Region = region ?? string.Empty;
        }

        public bool Empty => m_path.Length == 0 && !CloudPath;
        public bool ServerPath { get; }
        public bool CloudPath { get; }
        public string Region { get; }

        public Guid GetProjectGUID() => m_projectGuid;

        public Guid GetModelGUID() => m_modelGuid;

        public string GetPath() => m_path;

        /// <summary>Stand-in plumbing: the path as the user sees it.</summary>
        internal string UserVisiblePath => m_path;
    }
}
