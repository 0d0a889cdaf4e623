// Stand-in for the outside exporter library: one direct link source. A sync writes the synced view's scene where the receiving
// program reads it (the folder named by the setting DATASMITH_DIRECTLINK_CACHE, else the temporary folder); auto sync writes
// it again when the host is idle and the model has changed since.
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using DatasmithFacadeCSharp;

namespace DatasmithRevitExporter
{
    public class FDirectLink
    {
        private readonly FDocument m_document;
        private string m_lastScene;

        internal FDirectLink(FDocument document, View3D view)
        {
            m_document = document;
            SyncView = view;
        }

        public View3D SyncView { get; private set; }
        public ElementId SyncViewId => SyncView?.Id;
        public bool bAutoSync;

        /// <summary>Where the receiving program reads this link's scene.</summary>
        public string ScenePath
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("DATASMITH_DIRECTLINK_CACHE");
                folder = string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "DirectLink") : folder;
                return Path.Combine(folder, $"{m_document.RevitDoc.Title}_{SyncView.Name}.udatasmith".Replace(' ', '_'));
            }
        }

        public void ChangeSyncView(View3D view)
        {
            if (view.Id != SyncViewId)
            {
                SyncView = view;
                m_lastScene = null;
            }
        }

        /// <summary>Writes the view's scene; false when it has not changed since the last sync.</summary>
        public bool Sync()
        {
            var scene = FDatasmithFacadeScene.FromView(m_document.RevitDoc, SyncView);
            string text = scene.ToXml();
            if (text == m_lastScene && File.Exists(ScenePath))
            {
                return false;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ScenePath));
            File.WriteAllText(ScenePath, text);
            m_lastScene = text;
            DatasmithRevitApplication.Messages.Add($"Synced {scene.ActorCount} elements of '{SyncView.Name}' to {ScenePath}.");
            return true;
        }

        public static void OnApplicationIdle()
        {
            foreach (FDirectLink link in FDocument.All.Select(document => document.ActiveDirectLinkInstance).Where(link => link != null && link.bAutoSync).ToList())
            {
                link.Sync();
            }
        }
    }
}
