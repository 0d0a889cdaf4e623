// Stand-in for the host's API: an in-memory document of elements, categories and transactions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Autodesk.Revit.DB
{
    public class Document : IDisposable
    {
        private readonly SortedDictionary<long, Element> m_elements = new SortedDictionary<long, Element>();
        private readonly Dictionary<BuiltInCategory, Category> m_categories = new Dictionary<BuiltInCategory, Category>();
        private Dictionary<long, Element> m_snapshot;
        private readonly List<string> m_transactionNames = new List<string>();
        private long m_nextId = 1;
        private readonly Units m_units = new Units(UnitSystem.Metric);

        public Document(Autodesk.Revit.ApplicationServices.Application application)
        {
            Application = application;
        }

        public Autodesk.Revit.ApplicationServices.Application Application { get; }
        public string Title { get; set; } = "Untitled";
        public string PathName { get; set; } = string.Empty;
        public bool IsFamilyDocument { get; set; }
        /// <summary>True for a document loaded as a link of another document.</summary>
        public bool IsLinked { get; set; }
        public bool IsWorkshared { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsModified { get; internal set; }
        public bool IsModifiable => m_snapshot != null;
        public bool IsValidObject => true;
        public Guid CreationGUID { get; set; } = Guid.NewGuid();

        /// <summary>The open model's version: the stand-in's documents keep no count of their saves, so it is the model at its first save.</summary>
        public static DocumentVersion GetDocumentVersion(Document document) => new DocumentVersion(document.CreationGUID, 0);
        public ProjectLocation ActiveProjectLocation { get; } = new ProjectLocation();

        /// <summary>Stand-in plumbing: the central model of a workshared document, and the cloud project and model it names.</summary>
        public ModelPath CentralModelPath { get; set; } = new ModelPath(string.Empty);
        public string CloudProjectId { get; set; } = string.Empty;
        public string CloudModelUrn { get; set; } = string.Empty;

        public bool IsModelInCloud => CentralModelPath.CloudPath;

        public ModelPath GetWorksharingCentralModelPath() => CentralModelPath;

        /// <summary>The GUIDs of the central model and its project (empty when the document has no central).</summary>
        public Guid WorksharingCentralGUID => CentralModelPath.GetModelGUID();
        public Guid WorksharingProjectGUID => CentralModelPath.GetProjectGUID();
        /// <summary>A workshared document opened as a local copy of its central model.</summary>
        public bool IsLocalModel => IsWorkshared && !CentralModelPath.Empty;

        public PrintManager PrintManager => m_printManager ??= new PrintManager(this);
        private PrintManager m_printManager;

        public ModelPath GetCloudModelPath() => CentralModelPath.CloudPath
            ? CentralModelPath
            : throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not a cloud model.");

        public string GetProjectId() => GetCloudModelPath() == null ? null : CloudProjectId;

        public string GetCloudModelUrn() => GetCloudModelPath() == null ? null : CloudModelUrn;

        /// <summary>The model's project information element; a model file without one gets one named after its title.</summary>
        public ProjectInfo ProjectInformation => AllElements.OfType<ProjectInfo>().FirstOrDefault() ?? (m_projectInfo ??= new ProjectInfo(this) { Name = Title });
        private ProjectInfo m_projectInfo;
        private BindingMap m_parameterBindings;

        /// <summary>The project parameters: which categories each parameter definition is bound to.</summary>
        public BindingMap ParameterBindings => m_parameterBindings ??= new BindingMap(this);

        public Units GetUnits() => m_units;

        /// <summary>The project's site; a model file without one gets one with no weather station.</summary>
        public SiteLocation SiteLocation => AllElements.OfType<SiteLocation>().FirstOrDefault() ?? (m_siteLocation ??= new SiteLocation(this));
        private SiteLocation m_siteLocation;

        /// <summary>Exports the energy analysis model as gbXML into the folder.</summary>
        public bool Export(string folder, string name, GBXMLExportOptions options) =>
            Autodesk.Revit.DB.Analysis.GbXmlWriter.Write(this, System.IO.Path.Combine(folder, name), options);

        /// <summary>Exports the model as IFC into the folder; false when the folder doesn't exist.</summary>
        public bool Export(string folder, string name, Autodesk.Revit.DB.IFC.IFCExportOptions options) =>
            System.IO.Directory.Exists(folder) && Autodesk.Revit.DB.IFC.IfcWriter.Write(this, System.IO.Path.Combine(folder, name), options);

        public void SaveAs(ModelPath path, SaveAsOptions options) => SaveAs(path.UserVisiblePath, options);

        /// <summary>Saves the document under another name, which it takes; the host's writer writes the file.</summary>
        public void SaveAs(string filepath, SaveAsOptions options)
        {
            if (System.IO.File.Exists(filepath) && !options.OverwriteExistingFile)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The file exists and may not be overwritten.");
            }
            if (IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document can't be saved while a transaction is open.");
            }
            ModelWriter(this, filepath);
            PathName = System.IO.Path.GetFullPath(filepath);
            Title = System.IO.Path.GetFileNameWithoutExtension(filepath);
        }

        /// <summary>Stand-in plumbing: writes a document to a file; the host start sets it to its model format.</summary>
        public static Action<Document, string> ModelWriter { get; set; } = (document, path) =>
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("The host writes no model files.");

        /// <summary>Stand-in plumbing: reads a model file as a document of the application; the host start sets it to its model format.</summary>
        public static Func<Autodesk.Revit.ApplicationServices.Application, string, Document> ModelReader { get; set; }

        /// <summary>Stand-in plumbing: a workshared document opened from its central model's own file.</summary>
        public bool IsCentralModel { get; set; }

        /// <summary>True when the document's file is marked read-only.</summary>
        public bool IsReadOnlyFile => System.IO.File.Exists(PathName) && new System.IO.FileInfo(PathName).IsReadOnly;

        /// <summary>Worksharing can be enabled on a project document that may be changed.</summary>
        public bool CanEnableWorksharing() => !IsFamilyDocument && !IsReadOnly && !IsLinked;

        /// <summary>The stand-in host runs no background calculations.</summary>
        public bool IsBackgroundCalculationInProgress() => false;

        /// <summary>Saves the document to its file; the host's writer writes it.</summary>
        public void Save()
        {
            if (string.IsNullOrEmpty(PathName))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document was never saved.");
            }
            if (IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document can't be saved while a transaction is open.");
            }
            Application.RaiseDocumentSaving(this);
            ModelWriter(this, PathName);
            IsModified = false;
            Application.RaiseDocumentSaved(this);
        }

        /// <summary>Enables worksharing: the document becomes workshared, with its worksets for levels and grids and for the rest.</summary>
        public void EnableWorksharing(string worksetNameGridLevel, string worksetName)
        {
            if (IsWorkshared || !CanEnableWorksharing())
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Worksharing can't be enabled on the document.");
            }
            IsWorkshared = true;
            Worksets = new List<string> { worksetNameGridLevel, worksetName };
            IsModified = true;
        }

        /// <summary>Synchronizes a workshared document with its central model: the stand-in's central model is the document's own file; the steel add-in reloads the central's latest changes, and its local changes are checked in.</summary>
        public void SynchronizeWithCentral(TransactWithCentralOptions transactOptions, SynchronizeWithCentralOptions syncOptions)
        {
            if (!IsWorkshared)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not workshared.");
            }
            if (!Application.RaiseDocumentSynchronizingWithCentral(this))
                throw new Autodesk.Revit.Exceptions.OperationCanceledException("An add-in cancelled the synchronization with central.");
            // Reload latest: the central model's change increments that this document has not yet synchronized reach it, and the steel add-in replays them.
            var steel = Steel.SteelModelManager.GetInstance().Callback;
            if (steel != null && ModelReader != null && System.IO.File.Exists(PathName))
            {
                var info = Steel.SteelModelInfo.Instance(this);
                int synchronized = info.GetExtModelChangesIncrementsCount();
                var central = Steel.SteelModelInfo.Instance(ModelReader(Application, PathName));
                info.ReloadIncrements(central);
                steel.ReloadLatest(this, central.ExtModelId, synchronized);
            }
            // The steel add-in hands over its local changes, which become the central model's next change increment.
            if (steel != null && steel.PrepareForCheckin(this))
                Steel.SteelModelInfo.Instance(this).CommitLocalIncrement();
            Save();
            steel?.CheckinEnded(this);
            Application.RaiseDocumentSynchronizedWithCentral(this);
        }

        /// <summary>Makes the document a workshared model ready for the cloud, before it is saved there.</summary>
        public void WorkshareCloudModel(string modelName)
        {
            if (IsWorkshared || !CanEnableWorksharing())
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Worksharing can't be enabled on the document.");
            }
            IsWorkshared = true;
            IsModified = true;
        }

        /// <summary>
        /// Saves the document as a cloud model of the project's folder: the central model (the cloud path of the default region), then
        /// the local copy; each save raises SavingAs and SavedAs. The stand-in's cloud keeps no model data: only the path changes.
        /// </summary>
        public void SaveAsCloudModel(Guid accountId, Guid projectGuid, string folderId, string modelName)
        {
            var cloudPath = new ModelPath(modelName, cloudPath: true, projectGuid: projectGuid, modelGuid: Guid.NewGuid(), region: "US");
            Application.RaiseDocumentSavingAs(this, cloudPath.UserVisiblePath, true);
            CentralModelPath = cloudPath;
            Title = modelName;
            Application.RaiseDocumentSavedAs(this, true);
            Application.RaiseDocumentSavingAs(this, PathName, false);
            IsModified = false;
            Application.RaiseDocumentSavedAs(this, false);
        }

        /// <summary>Stand-in plumbing: the names of the user worksets of a workshared document.</summary>
        public IList<string> Worksets { get; private set; } = new List<string>();

        /// <summary>The document's settings: its categories.</summary>
        public Settings Settings => new Settings(this);
        public Autodesk.Revit.Creation.Document Create => new Autodesk.Revit.Creation.Document(this);
        /// <summary>The view the user works in; the user interface sets it.</summary>
        public View ActiveView { get; internal set; }
        public Transform ActiveProjectLocationTransform => Transform.Identity;

        public Element GetElement(ElementId id) => id != null && m_elements.TryGetValue(id.Value, out var element) ? element : null;

        public Element GetElement(Reference reference) => reference == null ? null : GetElement(reference.ElementId);

        public Element GetElement(string uniqueId) => long.TryParse(uniqueId, out var id) ? GetElement(new ElementId(id)) : null;

        public ICollection<ElementId> Delete(ElementId elementId)
        {
            if (!m_elements.Remove(elementId.Value))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element does not exist in the document.");
            }
            return new List<ElementId> { elementId };
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds) => elementIds.SelectMany(Delete).ToList();

        public void Regenerate() { }

        public bool Equals(Document other) => ReferenceEquals(this, other);

        public void Dispose() { }

        /// <summary>Stand-in plumbing: every element, in id order.</summary>
        public IEnumerable<Element> AllElements => m_elements.Values;

        /// <summary>
        /// Loads a family file inside a transaction: the stand-in reads no family format, so a family named after the file joins the
        /// document. False when the file is missing or a family of that name is loaded already.
        /// </summary>
        public bool LoadFamily(string filename, out Family family)
        {
            family = null;
            if (!IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not modifiable: no transaction is open.");
            }
            var name = System.IO.Path.GetFileNameWithoutExtension(filename);
            if (!System.IO.File.Exists(filename) || m_elements.Values.OfType<Family>().Any(f => f.Name == name))
            {
                return false;
            }
            family = new Family(this) { Name = name };
            AddElement(family);
            return true;
        }

        /// <summary>Loads this family document into a project, in a transaction of its own; null when a family of its name is there already.</summary>
        public Family LoadFamily(Document targetDocument)
        {
            using (var transaction = new Transaction(targetDocument, "Load family " + Title))
            {
                transaction.Start();
                targetDocument.LoadFamily(PathName, out var family);
                transaction.Commit();
                return family;
            }
        }

        /// <summary>Stand-in plumbing: adds an element under the given id, or the next free one.</summary>
        public ElementId AddElement(Element element, long id = 0)
        {
            if (id <= 0)
            {
                id = m_nextId;
            }
            m_nextId = Math.Max(m_nextId, id + 1);
            element.Id = new ElementId(id);
            element.Document = this;
            m_elements[id] = element;
            return element.Id;
        }

        internal Category GetCategory(BuiltInCategory builtInCategory)
        {
            if (!m_categories.TryGetValue(builtInCategory, out var category))
            {
                var name = Regex.Replace(builtInCategory.ToString().Replace("OST_", string.Empty), "(?<=[a-z])(?=[A-Z])", " ");
                category = new Category(builtInCategory, name);
                m_categories[builtInCategory] = category;
            }
            return category;
        }

        internal void BeginTransaction(string name)
        {
            if (m_snapshot != null)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction is already open in this document.");
            }
            if (IsReadOnly)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is read-only.");
            }
            m_snapshot = m_elements.ToDictionary(pair => pair.Key, pair => pair.Value.CopyState());
            m_transactionNames.Add(name);
        }

        internal void EndTransaction(bool commit)
        {
            var snapshot = m_snapshot;
            m_snapshot = null;
            if (!commit)
            {
                PutBack(snapshot);
                return;
            }
            List<ElementId> added = null, deleted = null, modified = null;
            void Changes()
            {
                added = m_elements.Keys.Where(id => !snapshot.ContainsKey(id)).Select(id => new ElementId(id)).ToList();
                deleted = snapshot.Keys.Where(id => !m_elements.ContainsKey(id)).Select(id => new ElementId(id)).ToList();
                modified = m_elements.Where(pair => snapshot.TryGetValue(pair.Key, out var before) && StateOf(before) != StateOf(pair.Value))
                    .Select(pair => pair.Value.Id).ToList();
            }
            Changes();
            if (added.Count + deleted.Count + modified.Count > 0)
            {
                IsModified = true;
            }
            // An updater or a handler that throws is reported, as the host does, and the transaction stays committed.
            try
            {
                UpdaterRegistry.RunUpdaters(this, added, modified, deleted);
            }
            catch (Exception e)
            {
                Application?.WriteJournalComment($"an updater failed: {(e.InnerException ?? e).Message}", false);
            }
            // What the updaters changed belongs to the transaction too.
            Changes();
            try
            {
                Application?.RaiseDocumentChanged(new Autodesk.Revit.DB.Events.DocumentChangedEventArgs(this, added, modified, deleted, m_transactionNames.Last()));
            }
            catch (Exception e)
            {
                Application?.WriteJournalComment($"a DocumentChanged handler failed: {(e.InnerException ?? e).Message}", false);
            }
        }

        /// <summary>Stand-in plumbing: a copy of every element's state, which <see cref="PutBack"/> restores (transactions and sub-transactions).</summary>
        internal Dictionary<long, Element> TakeSnapshot() => m_elements.ToDictionary(pair => pair.Key, pair => pair.Value.CopyState());

        internal void PutBack(Dictionary<long, Element> snapshot)
        {
            var live = new Dictionary<long, Element>(m_elements);
            m_elements.Clear();
            foreach (var pair in snapshot)
            {
                // The caller's objects stay the document's: the state goes back into them.
                if (live.TryGetValue(pair.Key, out var element))
                {
                    element.RestoreState(pair.Value);
                }
                m_elements[pair.Key] = element ?? pair.Value;
            }
        }

        private static string StateOf(Element element) =>
            string.Join("|", new[] { element.Name, element.Pinned.ToString(), element.Category?.Name, element.Location?.Describe() }
                .Concat(element.ParameterValues.OrderBy(pair => pair.Key).Select(pair => $"{pair.Key}={pair.Value}")));
        /// <summary>Failures posted in the open transaction; the host hands them to failure processing on commit.</summary>
        public System.Collections.Generic.List<FailureMessage> PostedFailures { get; } = new System.Collections.Generic.List<FailureMessage>();
        public void PostFailure(FailureMessage message) => PostedFailures.Add(message);
        /// <summary>The sub-element of an element by its id; the stand-in's elements have none.</summary>
        public Subelement GetSubelement(ElementId elementId, int subelementId) => null;
    }
}
