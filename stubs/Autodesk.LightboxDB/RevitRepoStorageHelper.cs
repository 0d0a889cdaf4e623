// Stand-in for the coordination-model change library: a document's associations store. The document keeps the store's
// project id and its data in its project information's parameters "LightboxProjectId" and "LightboxRepository", so
// they are saved with the model.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using LightboxCore.Repository;

namespace Autodesk.LightboxDB
{
    public class RevitRepoStorageHelper : IRepositoryStorage
    {
        private const string ProjectIdParameter = "LightboxProjectId";
        private const string RepositoryParameter = "LightboxRepository";
        private static readonly Dictionary<string, WeakReference<Document>> s_documents = new Dictionary<string, WeakReference<Document>>();

        public static RevitRepoStorageHelper Instance { get; } = new RevitRepoStorageHelper();

        /// <summary>The id of the document's store; a new one is given to a document that has none.</summary>
        public static string GetOrCreateLightboxProjectId(Document document)
        {
            var store = document.ProjectInformation.ParameterStore;
            if (!store.TryGetValue(ProjectIdParameter, out var id) || string.IsNullOrEmpty(id as string))
            {
                id = Guid.NewGuid().ToString();
                store[ProjectIdParameter] = id;
            }
            s_documents[(string)id] = new WeakReference<Document>(document);
            return (string)id;
        }

        /// <summary>Whether the document has a store already.</summary>
        public static bool HasLightboxProjectId(Document document) =>
            document.ProjectInformation.ParameterStore.TryGetValue(ProjectIdParameter, out var id) && !string.IsNullOrEmpty(id as string);

        /// <summary>The open document of the store; null when none is.</summary>
        public static Document GetRevitDocument(string projectId) =>
            projectId != null && s_documents.TryGetValue(projectId, out var reference) && reference.TryGetTarget(out var document) && document.IsValidObject ? document : null;

        public string Read(string projectId) =>
            GetRevitDocument(projectId)?.ProjectInformation.ParameterStore.TryGetValue(RepositoryParameter, out var data) == true ? data as string : null;

        public void Write(string projectId, string data)
        {
            var document = GetRevitDocument(projectId) ?? throw new InvalidOperationException("The store's document is not open.");
            document.ProjectInformation.ParameterStore[RepositoryParameter] = data;
        }
    }
}
