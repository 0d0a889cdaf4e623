// Stand-in for the headless translation host: the broker's service. The host's engine is not rebuilt: a model is the host
// stand-in's JSON model file (stubs/Host's format), read and kept open here; the reports are the interface's XML files
// (ATFRevitGrpcInterface's classes); a translation runs the host program (Host.exe of the engine folder, under mono), whose
// translation service hands the model to the active translation server (part 058). What needs the host's renderer or its
// file importers (images, families from DWG/SAT) is refused as unimplemented; an IFC export is the host program's.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ATFRevitGrpcInterface;
using Grpc.Core;
using GrpcConnectors.Generated;

namespace ATFRevitRCEHost
{
    public class RceConnector : GrpcRceConnector.GrpcRceConnectorBase
    {
        private readonly object m_lock = new object();
        private readonly Dictionary<string, JsonObject> m_documents = new Dictionary<string, JsonObject>(StringComparer.Ordinal);
        private readonly List<string> m_out = new List<string>();
        private readonly List<string> m_err = new List<string>();
        private readonly string m_engine;
        private readonly int m_lcid;
        /// <summary>The host's categories (their ids), from the host API beside the engine.</summary>
        private readonly Type m_categories;
        private ProgressStyle m_progress = ProgressStyle.Quiet;

        public RceConnector(string engine, int lcid)
        {
            m_engine = engine;
            m_lcid = lcid;
            m_categories = System.Reflection.Assembly.LoadFrom(Path.Combine(engine, "HostApi.dll")).GetType("Autodesk.Revit.DB.BuiltInCategory", true);
        }

        /// <summary>Stops the host once it has answered.</summary>
        public Action Stop { get; set; }

        private static readonly Task<VoidArg> Done = Task.FromResult(new VoidArg());

        public override Task<HostBrokerReply> Ping(VoidArg request, ServerCallContext context)
        {
            var reply = new HostBrokerReply();
            lock (m_lock)
            {
                reply.StrOut.Add(m_out);
                reply.StrErr.Add(m_err);
                m_out.Clear();
                m_err.Clear();
            }
            return Task.FromResult(reply);
        }

        public override Task<VoidArg> SetBrokerProcessId(IntArg request, ServerCallContext context)
        {
            Console.WriteLine($"broker process {request.Value}");
            return Done;
        }

        public override Task<StringArg> GetHostVersion(VoidArg request, ServerCallContext context) =>
            Task.FromResult(new StringArg { Value = $"ATFRevitRCEHost {Common.Version}" });

        public override Task<VoidArg> GetRevitVersions(StringArg request, ServerCallContext context)
        {
            XmlStringSerializer.WriteToFile(Versions(), request.Value);
            return Done;
        }

        public override Task<ProgressStyleInOut> SetProgress(ProgressStyleInOut request, ServerCallContext context)
        {
            var old = m_progress;
            m_progress = request.Value;
            return Task.FromResult(new ProgressStyleInOut { Value = old });
        }

        public override Task<VoidArg> OpenRevitFile(StringArg request, ServerCallContext context)
        {
            Open(request.Value);
            return Done;
        }

        public override Task<VoidArg> CloseRevitFile(StringArg request, ServerCallContext context)
        {
            lock (m_lock)
            {
                if (!m_documents.Remove(Path.GetFullPath(request.Value)))
                {
                    throw new RpcException(new Status(StatusCode.FailedPrecondition, $"'{request.Value}' is not open."));
                }
            }
            Report($"Closed {Path.GetFileName(request.Value)}");
            return Done;
        }

        public override Task<VoidArg> SaveRevitFile(StringStringArg request, ServerCallContext context)
        {
            File.WriteAllText(request.Value2, Document(request.Value1).ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            Report($"Saved {Path.GetFileName(request.Value1)} to {Path.GetFileName(request.Value2)}");
            return Done;
        }

        public override Task<VoidArg> Available3DViews(StringStringArg request, ServerCallContext context)
        {
            var views = Elements(Document(request.Value1)).Where(e => Class(e) == "View3D").Select(e => new IdWithName { Id = Id(e), Name = Name(e) }).ToArray();
            XmlStringSerializer.WriteToFile(views, request.Value2);
            return Done;
        }

        public override Task<VoidArg> Create3DView(StringStringArg request, ServerCallContext context)
        {
            var view = Add(Document(request.Value1), "View3D", "OST_Views", request.Value2);
            Report($"Created 3D view {request.Value2} ({Id(view)})");
            return Done;
        }

        /// <summary>A copy of the view with the categories of the file (an IdWithName list) hidden.</summary>
        public override Task<VoidArg> SetExcludedCategories(StringStringStringArg request, ServerCallContext context)
        {
            var document = Document(request.Value1);
            var view = View(document, request.Value3);
            var excluded = XmlStringSerializer.FromXmlString<IdWithName[]>(File.ReadAllText(request.Value2));
            var names = excluded.Select(c => c.Name).Where(n => Enum.IsDefined(m_categories, n ?? string.Empty))
                .Concat(excluded.Where(c => Enum.IsDefined(m_categories, (int)c.Id)).Select(c => Enum.GetName(m_categories, (int)c.Id)))
                .Distinct().ToList();
            var copy = Add(document, "View3D", "OST_Views", $"{Name(view)} - excluded categories");
            copy["parameters"] = new JsonObject { ["HiddenCategories"] = string.Join(";", names) };
            Report($"Created 3D view {Name(copy)} ({Id(copy)}) hiding {string.Join(", ", names)}");
            return Done;
        }

        public override Task<VoidArg> CaptureViewInfo(StringStringStringArg request, ServerCallContext context)
        {
            var document = Document(request.Value1);
            var view = View(document, request.Value3);
            var hidden = ((string)view["parameters"]?["HiddenCategories"] ?? string.Empty).Split(';');
            var shown = Elements(document).Where(e => Category(e) != null && !Class(e).StartsWith("View") && !hidden.Contains(Category(e))).ToList();
            XmlStringSerializer.WriteToFile(new Revit3DViewStatistics
            {
                ElementsCount = shown.Count,
                Categories = shown.Select(Category).Distinct().OrderBy(c => c).Select(CategoryIdWithName).ToArray(),
            }, request.Value2);
            return Done;
        }

        public override Task<VoidArg> CaptureInfo(StringStringArg request, ServerCallContext context)
        {
            var document = Document(request.Value1);
            XmlStringSerializer.WriteToFile(new RevitDocumentStatistics
            {
                FileSize = new FileInfo(request.Value1).Length,
                MajorVersion = Common.Version.Major,
                Language = m_lcid,
                ViewsCount = Elements(document).Count(e => Class(e).StartsWith("View") && Class(e) != "ViewSheetSet"),
                ElementsCount = Elements(document).Count(),
            }, request.Value2);
            return Done;
        }

        /// <summary>The document's links: each link type's path (its parameter Path, beside the model when relative) and whether it loads.</summary>
        public override Task<VoidArg> CaptureProjectFileInfo(StringStringArg request, ServerCallContext context)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(request.Value1));
            var links = Elements(Document(request.Value1)).Where(e => Class(e) == "RevitLinkType").Select(e =>
            {
                var path = (string)e["parameters"]?["Path"] ?? string.Empty;
                var absolute = Path.GetFullPath(path, folder);
                return new RevitLinkReference
                {
                    ElementId = Id(e),
                    Path = path,
                    AbsolutePath = absolute,
                    PathType = Path.IsPathRooted(path) ? "Absolute" : "Relative",
                    LinkedType = "RevitLink",
                    LinkedFileStatus = !File.Exists(absolute) ? "NotFound" : e["parameters"]?["LinkLoaded"]?.GetValue<int>() == 0 ? "Unloaded" : "Loaded",
                };
            }).ToArray();
            XmlStringSerializer.WriteToFile(new RevitFileStatistics { LinkReferences = links }, request.Value2);
            return Done;
        }

        /// <summary>The project base point and the survey point (a base point that IsShared); one the model lacks stands at the origin.</summary>
        public override Task<VoidArg> GetCoordinates(StringStringArg request, ServerCallContext context)
        {
            var points = Elements(Document(request.Value1)).Where(e => Class(e) == "BasePoint").ToList();
            RevitPoint Point(bool shared)
            {
                var point = points.FirstOrDefault(p => (p["parameters"]?["IsShared"]?.GetValue<bool>() ?? false) == shared)?["points"]?[0];
                return new RevitPoint { X = (double?)point?[0] ?? 0, Y = (double?)point?[1] ?? 0, Z = (double?)point?[2] ?? 0 };
            }
            XmlStringSerializer.WriteToFile(new RevitPositioningInfo { ProjectBasePoint = Point(false), SurveyPoint = Point(true) }, request.Value2);
            return Done;
        }

        /// <summary>The document's own parameters: those of its project information.</summary>
        public override Task<VoidArg> GetParameters(StringStringArg request, ServerCallContext context)
        {
            var elements = Elements(Document(request.Value1)).Where(e => Class(e) == "ProjectInfo").Select(e => new RevitElementWithParameters
            {
                ElementId = Id(e),
                Name = Name(e),
                Parameters = (e["parameters"] as JsonObject ?? new JsonObject()).Select(p => new RevitParameter { Name = p.Key, Value = p.Value?.ToString() }).ToArray(),
            }).ToArray();
            XmlStringSerializer.WriteToFile(elements, request.Value2);
            return Done;
        }

        public override Task<VoidArg> ExtractTranslationInfo(StringStringBoolArg request, ServerCallContext context)
        {
            Document(request.Value1);
            XmlStringSerializer.WriteToFile(Versions(), request.Value2);
            return Done;
        }

        public override Task<BoolArg> Translate(FourStringArg request, ServerCallContext context) =>
            Task.FromResult(new BoolArg { Value = RunTranslation(request.Value1, request.Value2, request.Value3, request.Value4) });

        /// <summary>The snapshot of the last translation is not kept here, so the model is translated whole again.</summary>
        public override Task<BoolArg> IncrementalTranslate(SixStringArg request, ServerCallContext context) =>
            Task.FromResult(new BoolArg { Value = RunTranslation(request.Value1, request.Value2, request.Value3, request.Value6) });

        /// <summary>A new model of the exchange file's elements, each a direct shape carrying the marker, from the template's elements.</summary>
        public override Task<VoidArg> CreateRvtFile(CreateRvtFileArg request, ServerCallContext context)
        {
            var model = string.IsNullOrEmpty(request.TemplateFileName) ? new JsonObject { ["elements"] = new JsonArray() } : Read(request.TemplateFileName);
            model["title"] = Path.GetFileNameWithoutExtension(request.RevitFileName);
            var info = Elements(model).FirstOrDefault(e => Class(e) == "ProjectInfo") ?? Add(model, "ProjectInfo", null, "Project Information");
            ((JsonObject)(info["parameters"] ??= new JsonObject()))["Units"] = request.UseMetricUnits ? "Metric" : "Imperial";
            var count = AddShapes(model, request.AtfzFileName, request.DirectShapeCreationMode, request.MarkerGuid);
            File.WriteAllText(request.RevitFileName, model.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            Report($"Created {Path.GetFileName(request.RevitFileName)}: {count} direct shapes");
            return Done;
        }

        /// <summary>The model's direct shapes of the marker are replaced by the exchange file's elements.</summary>
        public override Task<VoidArg> UpdateRvtFile(UpdateRvtFileArg request, ServerCallContext context)
        {
            var model = Read(request.RevitFileName);
            var elements = (JsonArray)model["elements"];
            foreach (var shape in Elements(model).Where(e => Class(e) == "DirectShape" && (string)e["parameters"]?["DirectShapeMarker"] == request.MarkerGuid).ToList())
            {
                elements.Remove(shape);
            }
            var count = AddShapes(model, request.AtfzFileName, request.DirectShapeCreationMode, request.MarkerGuid);
            File.WriteAllText(request.RevitFileName, model.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            lock (m_lock)
            {
                m_documents.Remove(Path.GetFullPath(request.RevitFileName));
            }
            Report($"Updated {Path.GetFileName(request.RevitFileName)}: {count} direct shapes");
            return Done;
        }

        public override Task<VoidArg> CreateImage(StringStringStringArg request, ServerCallContext context) =>
            throw new RpcException(new Status(StatusCode.Unimplemented, "The host's renderer is not part of this stand-in."));

        public override Task<VoidArg> CreateRfaFile(CreateRfaFileArg request, ServerCallContext context) =>
            throw new RpcException(new Status(StatusCode.Unimplemented, "The host's DWG and SAT importers are not part of this stand-in."));

        /// <summary>The host program's IFC export of the open model.</summary>
        public override Task<VoidArg> CreateIfcFile(StringStringStringArg request, ServerCallContext context)
        {
            var outcome = RunHost(request.Value1, $"EXPORT_IFC:{Path.GetFullPath(request.Value2)},{request.Value3}");
            return outcome == "exported" ? Done : throw new RpcException(new Status(StatusCode.Internal, $"IFC export: {outcome}"));
        }

        public override Task<VoidArg> Shutdown(VoidArg request, ServerCallContext context)
        {
            Console.WriteLine("shutting down");
            context.GetHttpContext().Response.OnCompleted(() =>
            {
                Stop?.Invoke();
                return Task.CompletedTask;
            });
            return Done;
        }

        private static TranslationInfo Versions() => new TranslationInfo { RevitVersion = Common.Version.Major };

        private bool RunTranslation(string revitFileName, string output, string viewId, string atfMajorVersion) =>
            RunHost(revitFileName, $"ATF_TRANSLATE:{Path.GetFullPath(output)},ViewId={viewId};ATFMajorVersion={atfMajorVersion}") == "translated";

        /// <summary>Runs the host program on the open model (as it stands here) with one job, relays what it printed, and answers the job's outcome.</summary>
        private string RunHost(string revitFileName, string job)
        {
            var model = Path.GetTempFileName();
            File.WriteAllText(model, Document(revitFileName).ToJsonString());
            var start = new ProcessStartInfo("mono") { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (var argument in new[] { Path.Combine(m_engine, "Host.exe"), "--model", model, job })
            {
                start.ArgumentList.Add(argument);
            }
            using var host = Process.Start(start);
            var lines = host.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
            host.WaitForExit();
            File.Delete(model);
            foreach (var line in lines.Where(l => l.StartsWith("host:") || l.StartsWith("job ")))
            {
                Report(line);
            }
            var outcome = lines.FirstOrDefault(l => l.StartsWith($"job {job}: "));
            return outcome == null ? "no outcome" : outcome.Substring($"job {job}: ".Length);
        }

        private int AddShapes(JsonObject model, string exchangeFile, DirectShapeCreationMode mode, string marker)
        {
            JsonArray records;
            try
            {
                records = (JsonArray)JsonNode.Parse(File.ReadAllText(exchangeFile))?["elements"];
            }
            catch (JsonException)
            {
                records = null;
            }
            if (records == null)
            {
                throw new RpcException(new Status(StatusCode.InvalidArgument, $"'{exchangeFile}' is not an exchange file this host reads."));
            }
            foreach (var record in records)
            {
                var shape = Add(model, "DirectShape", (string)record["category"], (string)record["name"]);
                var parameters = (JsonObject)(record["parameters"]?.DeepClone() ?? new JsonObject());
                parameters["DirectShapeMarker"] = marker;
                parameters["DirectShapeCreationMode"] = mode.ToString();
                shape["parameters"] = parameters;
            }
            return records.Count;
        }

        private void Open(string fileName)
        {
            var model = Read(fileName);
            lock (m_lock)
            {
                m_documents[Path.GetFullPath(fileName)] = model;
            }
            Report($"Opened {Path.GetFileName(fileName)}: {Elements(model).Count()} elements");
        }

        private static JsonObject Read(string fileName)
        {
            try
            {
                if (JsonNode.Parse(File.ReadAllText(fileName)) is JsonObject model && model["elements"] is JsonArray)
                {
                    return model;
                }
            }
            catch (JsonException)
            {
            }
            throw new RpcException(new Status(StatusCode.InvalidArgument, $"'{fileName}' is not a model this host opens."));
        }

        /// <summary>The open document of the file, opened first if it isn't.</summary>
        private JsonObject Document(string fileName)
        {
            lock (m_lock)
            {
                if (m_documents.TryGetValue(Path.GetFullPath(fileName), out var model))
                {
                    return model;
                }
            }
            Open(fileName);
            return Document(fileName);
        }

        private static JsonObject View(JsonObject document, string viewId) =>
            Elements(document).FirstOrDefault(e => Class(e).StartsWith("View") && Id(e).ToString() == viewId)
            ?? throw new RpcException(new Status(StatusCode.NotFound, $"No view {viewId} in the document."));

        private static JsonObject Add(JsonObject model, string @class, string category, string name)
        {
            var element = new JsonObject { ["id"] = Elements(model).Select(Id).DefaultIfEmpty(0).Max() + 1, ["class"] = @class };
            if (category != null)
            {
                element["category"] = category;
            }
            element["name"] = name;
            ((JsonArray)model["elements"]).Add(element);
            return element;
        }

        private static IEnumerable<JsonObject> Elements(JsonObject model) => ((JsonArray)model["elements"]).OfType<JsonObject>();
        private static long Id(JsonObject element) => (long)element["id"];
        private static string Class(JsonObject element) => (string)element["class"] ?? "Element";
        private static string Name(JsonObject element) => (string)element["name"] ?? string.Empty;
        private static string Category(JsonObject element) => (string)element["category"];

        private IdWithName CategoryIdWithName(string category) =>
            new IdWithName { Id = Enum.TryParse(m_categories, category, out var id) ? Convert.ToInt64(id) : -1, Name = category };

        /// <summary>Progress for the broker (its next ping), when it asked for it, and this host's console.</summary>
        private void Report(string line)
        {
            Console.WriteLine(line);
            lock (m_lock)
            {
                if (m_progress != ProgressStyle.Quiet)
                {
                    m_out.Add(line);
                }
            }
        }
    }
}
