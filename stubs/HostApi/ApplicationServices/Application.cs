// Stand-in for the host's API: the host application (its version, its open documents and its document events).
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        internal readonly List<Document> OpenDocuments = new List<Document>();

        public string VersionNumber => "2025";
        public string VersionName => "Host stand-in 2025";
        public string VersionBuild => "25.0.0.0";
        public string SubVersionNumber => "2025.0";
        public string Username { get; set; } = Environment.UserName;
        public LanguageType Language => LanguageType.English_USA;
        public bool IsValidObject => true;

        public DocumentSet Documents => new DocumentSet(OpenDocuments);

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;
        public event EventHandler<DocumentSavingEventArgs> DocumentSaving;
        public event EventHandler<DocumentSavedEventArgs> DocumentSaved;
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        /// <summary>The host's in-house debug warning: the stand-in prints it.</summary>
        public static void PostInHouseDbgWarn(string message, string owner, string date) => Console.WriteLine($"[debug warning] {message}");

        /// <summary>Stand-in plumbing: opens a document in the session and raises DocumentOpened.</summary>
        public void RaiseDocumentOpened(Document document)
        {
            OpenDocuments.Add(document);
            DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(document));
        }

        /// <summary>Stand-in plumbing: raises DocumentClosing and closes the document.</summary>
        public void RaiseDocumentClosing(Document document)
        {
            DocumentClosing?.Invoke(this, new DocumentClosingEventArgs(document));
            OpenDocuments.Remove(document);
        }

        /// <summary>Stand-in plumbing: raises DocumentSaving, then DocumentSaved around the host's save.</summary>
        public void RaiseDocumentSaving(Document document) => DocumentSaving?.Invoke(this, new DocumentSavingEventArgs(document));

        public void RaiseDocumentSaved(Document document) => DocumentSaved?.Invoke(this, new DocumentSavedEventArgs(document));

        internal void RaiseDocumentChanged(DocumentChangedEventArgs args) => DocumentChanged?.Invoke(this, args);
    }
}
