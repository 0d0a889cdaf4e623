// Stand-in for the extractor's client program (RevitExtractor_Client.exe): the host's core engine is not rebuilt, so
// it reads the stand-in's JSON model and reports what the engine would: the document's information, the views to
// extract (3D views with -Svf, 2D views and sheets with -Export2D) for the initial bubble, then each view extracted
// into the output folder (a plain list of the model's elements stands in for its geometry). Messages go one a line
// to the parent's pipe; at the end it reports it closes the model and waits to be stopped.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using Autodesk.ExtractorUtility;
using ExtractorToolkitInterop;
using Newtonsoft.Json.Linq;

namespace RevitExtractorClient
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = args.Where(a => a.StartsWith("-") && a.Contains("="))
                .Select(a => a.Substring(1).Split(new[] { '=' }, 2))
                .ToDictionary(p => p[0], p => p[1].Trim('"'));
            if (!options.TryGetValue("RvtPath", out var rvtPath))
            {
                return (int)ErrorCodes.EXIT_ERROR_NO_ARGUMENT;
            }
            if (!File.Exists(rvtPath))
            {
                return (int)ErrorCodes.EXIT_ERROR_SEED_FILE_NOT_AVAILABLE;
            }
            var clientType = options.TryGetValue("ClientType", out var type) ? int.Parse(type) : 0;
            var pipeName = string.Format(ConvertionOptions.IPC_PIPE_TEMPLATE, clientType);
            if (options.TryGetValue("TempRoot", out var tempRoot) && Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // On Unix the parent keeps the pipe's socket in the run's temporary root.
                pipeName = Path.Combine(tempRoot, pipeName);
            }
            using (var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut))
            {
                pipe.Connect(60000);
                var writer = new StreamWriter(pipe) { AutoFlush = true };
                void Send(Message message) => writer.WriteLine(MessageFactory.ToJson(message));

                var model = JObject.Parse(File.ReadAllText(rvtPath));
                var output = options.TryGetValue("Output", out var folder) ? folder : Path.Combine(Path.GetDirectoryName(rvtPath), "output");
                var views = ReadViews(model, options);
                Send(new StatusReportMsg
                {
                    Message = DocumentStructureMsg.DOCINFO,
                    FileProps = new Dictionary<string, string> { ["Title"] = (string)model["title"] ?? Path.GetFileNameWithoutExtension(rvtPath) }
                });
                if (clientType == 0)
                {
                    Send(new StatusReportMsg
                    {
                        Message = DocumentStructureMsg.INITIALBUBBLEINFO,
                        FileProps = new Dictionary<string, string>
                        {
                            ["view3ds"] = JsonSerializer.Stringify(views.OfType<View3DInformation>().ToList()),
                            ["view2ds"] = JsonSerializer.Stringify(views.OfType<View2DInformation>().ToList()),
                            ["selfDocumentIdentity"] = new JObject
                            {
                                ["documentId"] = (string)model["creationGuid"],
                                ["instanceId"] = options.TryGetValue("DocGUID", out var docGuid) ? docGuid : null,
                            }.ToString(),
                        }
                    });
                    foreach (var view in views)
                    {
                        var viewFolder = Path.Combine(output, view is View3DInformation ? "3d" : "2d", view.Id.ToString());
                        Directory.CreateDirectory(viewFolder);
                        view.FilePath = Path.Combine(viewFolder, (view is View3DInformation ? "model" : "sheet") + ".json");
                        File.WriteAllText(view.FilePath, new JArray(((JArray)model["elements"] ?? new JArray())
                            .Select(e => new JObject { ["id"] = e["id"], ["class"] = e["class"], ["name"] = e["name"] })).ToString());
                        view.Status = GeometryNodeStatus.success;
                        Send(new StatusReportMsg
                        {
                            Message = DocumentStructureMsg.VIEWINFO,
                            FileProps = new Dictionary<string, string> { ["value"] = GeometryNodeInformation.JSONStringify(view) }
                        });
                    }
                }
                Send(MessageFactory.ClosingModel());
                // The parent stops every client once all have closed the model.
                Thread.Sleep(TimeSpan.FromSeconds(30));
            }
            return 0;
        }

        private static List<GeometryNodeInformation> ReadViews(JObject model, Dictionary<string, string> options)
        {
            bool svf = options.TryGetValue("Svf", out var s) && bool.Parse(s);
            bool export2D = options.TryGetValue("Export2D", out var e) && bool.Parse(e);
            var views = new List<GeometryNodeInformation>();
            foreach (JObject element in (JArray)model["elements"] ?? new JArray())
            {
                var className = (string)element["class"];
                var name = (string)element["name"] ?? string.Empty;
                var id = (long?)element["id"] ?? 0;
                var uniqueId = $"{(string)model["title"]}-{id}";
                if (className == "View3D" && svf)
                {
                    views.Add(new View3DInformation(name, name, "Shaded", id, uniqueId, null, null, null) { ViewType = ViewType.ThreeD });
                }
                else if ((className == "ViewSheet" || className == "View" || className == "ViewPlan") && export2D)
                {
                    var viewType = className == "ViewSheet" ? ViewType.DrawingSheet
                        : Enum.TryParse((string)element["parameters"]?["ViewType"], out ViewType parsed) ? parsed : ViewType.FloorPlan;
                    views.Add(new View2DInformation(name, name, "Wireframe", id, uniqueId, null, null, null) { ViewType = viewType });
                }
            }
            return views;
        }
    }
}
