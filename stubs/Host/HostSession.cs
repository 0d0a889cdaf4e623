// Stand-in for the host CAD program: one run of the host. It loads the add-ins of its manifests, opens a model,
// runs jobs as the host would, saves the model and shuts the add-ins down. Program and tests both drive it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Host
{
    public class HostSession : IDisposable
    {
        private readonly List<(Manifest manifest, object application)> m_applications = new List<(Manifest, object)>();
        private readonly List<Manifest> m_commands = new List<Manifest>();
        private JObject m_opened;
        private IList<ServiceDescriptor> m_services = new List<ServiceDescriptor>();
        private readonly HashSet<string> m_idleFailures = new HashSet<string>();

        public HostSession(TextWriter output)
        {
            Output = output;
            FormsDialogs.Install(output);
            // A new host starts with its external services, failure definitions and updaters empty.
            Autodesk.Revit.DB.ExternalService.ExternalServiceRegistry.Reset();
            FailureDefinition.Reset();
            UpdaterRegistry.Reset();
            HostRibbon.Reset();
            LoadedAddIns.All.Clear();
            Application = new Application();
            Application.Journal = output;
            UIApplication = new UIApplication(Application);
            UIControlledApplication = new UIControlledApplication(UIApplication);
            // A document saved under another name is written in the model format; a central model's file is read in it.
            Document.ModelWriter = (document, path) => ModelFile.Save(ModelFile.Write(new UIDocument(document)), path);
            Document.ModelReader = (application, path) => ModelFile.Open(ModelFile.Load(path), application).Document;
            SpotDimension.AlignmentPointAtStation = AlignmentJobs.PointAtStation;
            // The host's UI thread schedules the continuations that add-ins put on its synchronization context (here on the thread pool).
            if (System.Threading.SynchronizationContext.Current == null)
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Threading.SynchronizationContext());
            }
            // A model file opened from the host's own pages (the home page's recent files) opens the same way.
            UIApplication.DocumentFileOpener = path => Open(JObject.Parse(File.ReadAllText(path))).Document.PathName = Path.GetFullPath(path);
            UIFrameworkServices.DragDropService.FileOpener = UIApplication.DocumentFileOpener;
            // A command that an add-in invokes by its id runs as the job of that id.
            UIFrameworkServices.CommandHandlerService.Invoker = id => Output.WriteLine($"command {id}: {Run(id)}");
            UIFrameworkServices.CommandHandlerService.CanExecuteHandler = id =>
                UIApplication.GetBinding(RevitCommandId.LookupCommandId(id)) is AddInCommandBinding binding && binding.RaiseCanExecute(UIApplication);
        }

        public TextWriter Output { get; }
        public Application Application { get; }
        public UIApplication UIApplication { get; }
        public UIControlledApplication UIControlledApplication { get; }
        public UIDocument ActiveUIDocument => UIApplication.ActiveUIDocument;
        /// <summary>What a host job is given after its name ("REBAR_SPLIT:2,5"); null when nothing.</summary>
        public string JobArguments { get; private set; }
        /// <summary>The energy-analysis results dashboard once a command has shown it; cleaned up at the host's shutdown.</summary>
        internal System.Windows.Forms.Form ResultsDashboard { get; set; }

        /// <summary>The add-ins folder: where the host's own assembly stands (the build output).</summary>
        public static string AddInsFolder => Path.GetDirectoryName(new Uri(typeof(HostSession).Assembly.CodeBase).LocalPath);

        /// <summary>Loads every add-in the folder's manifests name, and starts each application.</summary>
        public void LoadAddIns(string folder, Func<Manifest, bool> filter = null)
        {
            if (string.IsNullOrEmpty(Application.CurrentUserAddinsLocation))
            {
                Application.CurrentUserAddinsLocation = folder;
                Application.AllUsersAddinsLocation = Directory.CreateDirectory(Path.Combine(folder, "AllUsers")).FullName;
            }
            // A manifest or bundle that an add-in hands the host while it runs is loaded the same way.
            UIApplication.AddInLoader = path => Start(Manifest.Read(path));
            UIApplication.PackageContentsLoader = path => Start(Manifest.ReadPackageContents(path));
            Start(Manifest.ReadFolder(folder).Where(filter ?? (m => true)));
            m_services = Application.RaiseExtendedApiToConfigure(UIControlledApplication.ControlledApplication);
            foreach (var service in m_services)
            {
                Output.WriteLine($"extended API: registers {ServiceName(service.ServiceType)} as {service.ImplementationType?.Name ?? service.ServiceType.Name}");
            }
            // As the host starts, its sign-in dialog signs in the user that the run names.
            if (!string.IsNullOrEmpty(Autodesk.Revit.AdWebServicesBaseUI.User)) Autodesk.Revit.AdWebServicesBaseUI.GetInstance().Login();
            foreach (var failure in Application.RaiseApplicationInitialized())
            {
                Output.WriteLine($"application initialized: a handler failed: {(failure.InnerException ?? failure).Message}");
            }
            Idle();
        }

        /// <summary>Starts the applications of the manifests, and keeps their commands.</summary>
        private void Start(IEnumerable<Manifest> manifests)
        {
            foreach (var manifest in manifests)
            {
                // The add-in manager's loading options in the ini file: no add-ins at all, or not these ones.
                if (Application.ReadRevitIniString(LoadedAddIns.IniSection, LoadedAddIns.DoNotLoadAddInsKey) == "1"
                    || Guid.TryParse(manifest.AddInId, out var id) && LoadedAddIns.DisabledAddInIds.Contains(id))
                {
                    Output.WriteLine($"add-in {manifest.Name}: not loaded (disabled in the ini file)");
                    continue;
                }
                var loading = System.Diagnostics.Stopwatch.StartNew();
                if (manifest.Type == "Command")
                {
                    m_commands.Add(manifest);
                    // A command loads when it first runs: its load time is not known yet.
                    LoadedAddIns.All.Add(new LoadedAddIn(Guid.TryParse(manifest.AddInId, out var command) ? command : Guid.Empty, manifest.Name,
                        manifest.VendorId ?? string.Empty, manifest.File, -1));
                    Output.WriteLine($"add-in {manifest.Name}: command {manifest.FullClassName}");
                    continue;
                }
                var bindings = UIApplication.AllBindings.Count();
                var servers = ExternalServers();
                try
                {
                    UIControlledApplication.ActiveAddInId = Guid.TryParse(manifest.AddInId, out var addInId) ? new AddInId(addInId) : null;
                    var application = Assembly.LoadFrom(manifest.Assembly).GetType(manifest.FullClassName, true).GetConstructor(Type.EmptyTypes).Invoke(null);
                    var result = application is IExternalDBApplication dbApplication
                        ? dbApplication.OnStartup(UIControlledApplication.ControlledApplication).ToString()
                        : ((IExternalApplication)application).OnStartup(UIControlledApplication).ToString();
                    m_applications.Add((manifest, application));
                    LoadedAddIns.All.Add(new LoadedAddIn(Guid.TryParse(manifest.AddInId, out var loaded) ? loaded : Guid.Empty, manifest.Name,
                        manifest.VendorId ?? string.Empty, manifest.File, (int)loading.ElapsedMilliseconds));
                    Output.WriteLine($"add-in {manifest.Name}: {manifest.FullClassName} started, {result}");
                }
                catch (Exception e)
                {
                    Output.WriteLine($"add-in {manifest.Name}: {manifest.FullClassName} failed to start: {(e.InnerException ?? e).Message}");
                }
                foreach (var binding in UIApplication.AllBindings.Skip(bindings))
                {
                    Output.WriteLine($"  binds command {binding.RevitCommandId.Name}");
                }
                foreach (var server in ExternalServers().Except(servers))
                {
                    Output.WriteLine($"  adds server {server}");
                }
            }
        }

        /// <summary>The servers of the host's external services, as "server to service", the active one of a single-server service marked.</summary>
        private static List<string> ExternalServers() =>
            typeof(Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices).GetProperties()
                .Select(p => (p.Name, service: Autodesk.Revit.DB.ExternalService.ExternalServiceRegistry.GetService((Autodesk.Revit.DB.ExternalService.ExternalServiceId)p.GetValue(null))))
                .Where(s => s.service != null)
                .SelectMany(s => s.service.GetRegisteredServerIds().Select(id => $"{s.service.GetServer(id).GetName()} to {s.Name}"
                    + (s.service is Autodesk.Revit.DB.ExternalService.SingleServerService single && single.GetActiveServerId() == id ? " (active)" : string.Empty)))
                .ToList();

        /// <summary>What the host does when idle: raises Idling, and runs the external events raised since.</summary>
        public void Idle()
        {
            // A failing Idling handler is reported once; the host goes on idling.
            foreach (var failure in UIApplication.RaiseIdling())
            {
                var message = $"idle: an Idling handler failed: {(failure.InnerException ?? failure).Message}";
                if (m_idleFailures.Add(message)) Output.WriteLine(message);
            }
            foreach (var name in ExternalEvent.RaisePending(UIApplication))
            {
                Output.WriteLine($"idle: ran external event {name}");
            }
        }

        /// <summary>Opens a model as the host's active document, and raises DocumentOpened.</summary>
        public UIDocument Open(JObject model)
        {
            m_opened = (JObject)model.DeepClone();
            UIApplication.ActiveUIDocument = ModelFile.Open(model, Application);
            Application.RaiseDocumentOpened(ActiveUIDocument.Document);
            var document = ActiveUIDocument.Document;
            Output.WriteLine($"opened {document.Title}: {document.AllElements.Count()} elements");
            return ActiveUIDocument;
        }

        /// <summary>Runs one job: a bound host command (CanExecute, then Executed), or a manifest command's Execute.</summary>
        public string Run(string job)
        {
            var commandId = RevitCommandId.LookupCommandId(job);
            var binding = commandId == null ? null : UIApplication.GetBinding(commandId);
            string outcome;
            if (binding != null)
            {
                try
                {
                    outcome = binding.RaiseCanExecute(UIApplication)
                        ? (binding.RaiseExecuted(UIApplication) ? "executed" : "not executed")
                        : "disabled";
                }
                catch (Exception e)
                {
                    // What the command's handler threw, as the host reports a failing add-in command.
                    while (e.InnerException != null) e = e.InnerException;
                    outcome = $"failed: {e.GetType().Name}: {e.Message}";
                }
            }
            else if (m_commands.FirstOrDefault(m => m.FullClassName == job || m.Name == job) is Manifest manifest)
            {
                try
                {
                    var command = (IExternalCommand)Assembly.LoadFrom(manifest.Assembly).GetType(manifest.FullClassName, true).GetConstructor(Type.EmptyTypes).Invoke(null);
                    var message = string.Empty;
                    var result = command.Execute(new ExternalCommandData(UIApplication), ref message, new ElementSet());
                    outcome = string.IsNullOrEmpty(message) ? result.ToString() : $"{result}: {message}";
                }
                catch (Exception e)
                {
                    // What the command threw, as the host reports a failing add-in command.
                    while (e.InnerException != null) e = e.InnerException;
                    outcome = $"failed: {e.GetType().Name}: {e.Message}";
                }
            }
            else if (m_services.FirstOrDefault(d => job.StartsWith(ServiceName(d.ServiceType) + ".")) is ServiceDescriptor service)
            {
                try
                {
                    outcome = CallService(service.ServiceType, job.Substring(ServiceName(service.ServiceType).Length + 1));
                }
                catch (Exception e)
                {
                    // What the service threw, as the host reports an add-in's failure.
                    while (e.InnerException != null) e = e.InnerException;
                    outcome = $"failed: {e.GetType().Name}: {e.Message}";
                }
            }
            else if (HostJobs.Jobs.TryGetValue(job.Split(':')[0], out var hostJob))
            {
                try
                {
                    JobArguments = job.Contains(":") ? job.Substring(job.IndexOf(':') + 1) : null;
                    outcome = hostJob(this);
                }
                catch (Exception e)
                {
                    // What the add-in's server or window threw, as the host reports an add-in's failure.
                    while (e.InnerException != null) e = e.InnerException;
                    outcome = $"failed: {e.GetType().Name}: {e.Message}";
                }
            }
            else
            {
                outcome = "unknown job";
            }
            Output.WriteLine($"job {job}: {outcome}");
            Idle();
            return outcome;
        }

        /// <summary>
        /// Calls a method of an extended API service as the add-ins that resolve it do: "Method" or "Method:arg,arg" (a document
        /// parameter takes the active document; one of the open cloud model's metadata or central-locked callback, the host's own);
        /// "Method.Method:arg" calls a method of the first one's result, "Method(arg).Method:arg" with arguments of its own.
        /// The arguments are converted to the parameters' types (a JSON object to an object; an empty one is the default);
        /// a task is awaited; the result is printed as JSON.
        /// </summary>
        private string CallService(Type serviceType, string call)
        {
            var parts = call.Split(new[] { ':' }, 2);
            var names = SplitTop(parts[0], '.').ToArray();
            object result = typeof(Application).GetMethod(nameof(Application.GetExtendedApiService)).MakeGenericMethod(serviceType).Invoke(Application, null);
            for (var step = 0; step < names.Length && result != null; step++)
            {
                var open = names[step].IndexOf('(');
                var arguments = open >= 0 ? SplitTop(names[step].Substring(open + 1).TrimEnd(')'), ',').ToArray()
                    : step == names.Length - 1 && parts.Length > 1 ? SplitTop(parts[1], ',').ToArray() : new string[0];
                names[step] = open >= 0 ? names[step].Substring(0, open) : names[step];
                var count = arguments.Length;
                var method = (step == 0 ? serviceType : result.GetType()).GetMethods().FirstOrDefault(m => m.Name == names[step] && m.GetParameters().Count(p => !Filled(p.ParameterType)) == count);
                if (method == null)
                {
                    return $"no method {names[step]} with {count} arguments";
                }
                // A document parameter is the active document, and the open cloud model's metadata or callback the host's own, as the add-ins that call the service pass them.
                var given = arguments.AsEnumerable().GetEnumerator();
                var values = method.GetParameters().Select(p => p.ParameterType == typeof(Document)
                    ? ActiveUIDocument?.Document
                    : Filled(p.ParameterType) ? new LocalDocumentMetadata(ActiveUIDocument.Document)
                    : given.MoveNext() ? Argument(given.Current, p.ParameterType) : null).ToArray();
                result = method.Invoke(result, values);
                if (result is System.Threading.Tasks.Task task)
                {
                    task.Wait();
                    result = method.ReturnType.IsGenericType ? task.GetType().GetProperty("Result")?.GetValue(task) : null;
                }
            }
            return result == null ? "null" : JToken.FromObject(result, JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new OwnPropertiesResolver() })).ToString(Formatting.None);
        }

        /// <summary>A service's name as a job names it: a generic one with its type arguments, e.g. "IProvider&lt;IClient&gt;".</summary>
        private static string ServiceName(Type type) => !type.IsGenericType ? type.Name
            : type.Name.Substring(0, type.Name.IndexOf('`')) + "<" + string.Join(",", type.GetGenericArguments().Select(ServiceName)) + ">";

        /// <summary>A parameter that the host fills itself: the active document, or the open cloud model's metadata or central-locked callback.</summary>
        private static bool Filled(Type type) => type == typeof(Document) || type == typeof(Autodesk.Revit.CloudWorksharing.ModelData.ILocalDocumentMetadataAccessor)
            || type == typeof(Autodesk.Revit.CloudWorksharing.ModelData.ICentralLockedCallBackWrapper);

        private static object Argument(string value, Type type) =>
            value.Length == 0 && type.IsValueType ? Activator.CreateInstance(type)
            : typeof(IConvertible).IsAssignableFrom(type) ? Convert.ChangeType(value, type)
            : JsonConvert.DeserializeObject(value, type);

        /// <summary>Splits at the separators that stand outside braces, brackets and parentheses.</summary>
        private static IEnumerable<string> SplitTop(string text, char separator)
        {
            var depth = 0;
            var start = 0;
            for (var i = 0; i < text.Length; i++)
            {
                depth += text[i] == '{' || text[i] == '[' || text[i] == '(' ? 1 : text[i] == '}' || text[i] == ']' || text[i] == ')' ? -1 : 0;
                if (text[i] == separator && depth == 0)
                {
                    yield return text.Substring(start, i - start);
                    start = i + 1;
                }
            }
            yield return text.Substring(start);
        }

        /// <summary>Prints a result's own properties, leaving out those that a framework base class (such as ConfigurationElement) adds.</summary>
        private class OwnPropertiesResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization) =>
                base.CreateProperties(type, memberSerialization).Where(p => p.DeclaringType.Namespace?.StartsWith("System") != true || p.DeclaringType == type).ToList();
        }

        /// <summary>Saves the active model (DocumentSaving, then DocumentSaved) and prints what changed since it was opened.</summary>
        public JObject Save(string path = null)
        {
            var document = ActiveUIDocument.Document;
            Application.RaiseDocumentSaving(document);
            var model = ModelFile.Write(ActiveUIDocument);
            if (path != null)
            {
                ModelFile.Save(model, path);
            }
            Application.RaiseDocumentSaved(document);
            var changes = ModelFile.Changes(m_opened, model);
            Output.WriteLine(changes.Count == 0 ? $"saved {document.Title}: no changes" : $"saved {document.Title}:");
            foreach (var line in changes)
            {
                Output.WriteLine($"  {line}");
            }
            return model;
        }

        /// <summary>Closes the active model and shuts every application down, the last started first.</summary>
        public void Dispose()
        {
            if (ActiveUIDocument != null)
            {
                Application.RaiseDocumentClosing(ActiveUIDocument.Document);
                UIApplication.ActiveUIDocument = null;
            }
            foreach (var failure in UIApplication.RaiseApplicationClosing())
            {
                Output.WriteLine($"application closing: a handler failed: {(failure.InnerException ?? failure).Message}");
            }
            foreach (var (manifest, application) in Enumerable.Reverse(m_applications))
            {
                try
                {
                    UIControlledApplication.ActiveAddInId = Guid.TryParse(manifest.AddInId, out var addInId) ? new AddInId(addInId) : null;
                    var result = application is IExternalDBApplication dbApplication
                        ? dbApplication.OnShutdown(UIControlledApplication.ControlledApplication).ToString()
                        : ((IExternalApplication)application).OnShutdown(UIControlledApplication).ToString();
                    Output.WriteLine($"add-in {manifest.Name}: shut down, {result}");
                }
                catch (Exception e)
                {
                    Output.WriteLine($"add-in {manifest.Name}: failed to shut down: {(e.InnerException ?? e).Message}");
                }
            }
            m_applications.Clear();
            ResultsDashboardJob.Cleanup(this);
        }
    }
}
