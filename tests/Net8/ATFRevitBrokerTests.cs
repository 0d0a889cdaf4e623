/*
 * Tests the broker command-line program end to end against a headless host process. RceHostFixture
 * creates one temp folder per test class and, on first use, starts the host there under xvfb-run,
 * waiting for its READY. line. Each test copies the example model in as a.rvt and runs the broker
 * with dotnet in the same folder, checking the exit code, stdout, stderr and the XML or JSON files
 * the verbs write. A model opened by one broker run stays open in the host for the next run, so
 * tests close what they opened. After ShutdownStopsTheHost ends the host, the next broker call
 * starts a new one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using ATFRevitBroker;
using ATFRevitGrpcInterface;
using Xunit;

namespace Tests
{
    /// <summary>The headless host stand-in, started in a folder of its own as the broker's host would be.</summary>
    public sealed class RceHostFixture : IDisposable
    {
        /// <summary>
        /// Null until the first EnsureRunning; replaced once the host has exited.
        /// </summary>
        private Process m_host;

        public RceHostFixture()
        {
            // One temp folder per fixture instance; the host and every broker run use it as their
            // working directory.
            Folder = Directory.CreateTempSubdirectory("broker").FullName;
        }

        public string Folder { get; }

        public void EnsureRunning()
        {
            // Reuses a live host; a missing or exited one, for example after shutdown, is started
            // again.
            if (m_host != null && !m_host.HasExited)
            {
                return;
            }
            // Its translations run the host program, which needs a display.
            var start = new ProcessStartInfo("xvfb-run") { WorkingDirectory = Folder, RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add("-a");
            start.ArgumentList.Add("dotnet");
            start.ArgumentList.Add(Path.Combine(Loader.OutDir, "net8.0", "ATFRevitRCEHost.dll"));
            // The output directory is passed to the host as its argument.
            start.ArgumentList.Add(Loader.OutDir);
            m_host = Process.Start(start);
            // Blocks until the host prints READY.; if its output closes first, the loop ends too.
            while (m_host.StandardOutput.ReadLine() is string line && line != "READY.")
            {
            }
            var output = m_host.StandardOutput;
            // The rest of the output is drained in the background so the host never stalls on a
            // full pipe.
            System.Threading.Tasks.Task.Run(() => output.ReadToEnd());
        }

        /// <summary>
        /// Fails the test if the host is still running after ten seconds.
        /// </summary>
        public void WaitForExit() => Assert.True(m_host.WaitForExit(10000));

        public void Dispose()
        {
            if (m_host != null && !m_host.HasExited)
            {
                // Kills the whole process tree, taking down the host started under xvfb-run as
                // well.
                m_host.Kill(true);
            }
        }
    }

    public class ATFRevitBrokerTests : IClassFixture<RceHostFixture>
    {
        private readonly RceHostFixture m_host;

        public ATFRevitBrokerTests(RceHostFixture host)
        {
            m_host = host;
            // xunit builds the test class anew for each test, so every test starts from a fresh
            // copy of the example model as a.rvt.
            File.Copy(Path.Combine(Loader.OutDir, "..", "examples", "translation.rvt"), Path.Combine(m_host.Folder, "a.rvt"), true);
        }

        /// <summary>
        /// Path of a file in the host's folder.
        /// </summary>
        private string In(string file) => Path.Combine(m_host.Folder, file);

        /// <summary>Runs the broker program in the host's folder: its exit code and what it printed.</summary>
        private (int exit, string output, string error) Broker(params string[] args)
        {
            // Starts the host if needed, since the broker talks to it.
            m_host.EnsureRunning();
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = m_host.Folder, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(Loader.OutDir, "net8.0", "ATFRevitBroker.dll"));
            foreach (var arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            using var broker = Process.Start(start);
            // Standard error is read asynchronously while output is read to the end, so neither
            // pipe can fill and block the broker.
            var error = broker.StandardError.ReadToEndAsync();
            var output = broker.StandardOutput.ReadToEnd();
            broker.WaitForExit();
            // Stderr is trimmed, so an empty string means no error text.
            return (broker.ExitCode, output, error.Result.Trim());
        }

        /// <summary>
        /// Parses an XML file the broker wrote in the host folder.
        /// </summary>
        private XElement Xml(string file) => XElement.Parse(File.ReadAllText(In(file)));

        [Fact]
        public void NoVerbPrintsTheUsage()
        {
            // With no arguments the broker exits with 0 and prints its usage.
            var (exit, output, _) = Broker();
            Assert.Equal(0, exit);
            Assert.Contains("* TRANSLATE file.rvt file.atfxz", output);
        }

        [Theory]
        [InlineData("info", "RevitDocumentStatistics", "ElementsCount", "8")]
        [InlineData("views", "ArrayOfIdWithName", "Name", "{3D}")]
        [InlineData("references", "RevitFileStatistics", "LinkedFileStatus", "NotFound")]
        [InlineData("getcoordinates", "RevitPositioningInfo", "Z", "0")]
        [InlineData("getparameters", "ArrayOfRevitElementWithParameters", "Value", "P-058")]
        [InlineData("gettranslationinfo", "TranslationInfo", "RevitVersion", "2025")]
        public void AReportVerbWritesTheHostsXml(string verb, string root, string element, string value)
        {
            // Each report verb writes verb.xml; the test checks the root element's name and the
            // first matching descendant, for example an ElementsCount of 8 for info.
            var file = verb + ".xml";
            Assert.Equal(string.Empty, Broker(verb, "a.rvt", file).error);
            var xml = Xml(file);
            Assert.Equal(root, xml.Name.LocalName);
            Assert.Equal(value, xml.Descendants(element).First().Value);
        }

        [Fact]
        public void VersionPrintsTheHostsVersionAndWritesItsVersions()
        {
            // The version verb takes only an output file; it prints the host's name and version
            // and writes RevitVersion.
            var (_, output, _) = Broker("version", "version.xml");
            Assert.Contains("ATFRevitRCEHost 2025.0.0.0", output);
            Assert.Equal("2025", Xml("version.xml").Element("RevitVersion").Value);
        }

        [Fact]
        public void ANewViewWithExcludedCategoriesLeavesThemOutOfItsInfo()
        {
            // Adds a view named Review to the open model; later runs see it because the model
            // stays open in the host.
            Broker("create3dview", "a.rvt", "Review");
            Broker("views", "a.rvt", "views.xml");
            // Review's id is looked up by name.
            var review = Xml("views.xml").Elements("IdWithName").Single(v => v.Element("Name").Value == "Review").Element("Id").Value;
            // The category list is an XML array of IdWithName naming OST_Doors.
            File.WriteAllText(In("doors.xml"), XmlStringSerializer.ToXmlString(new[] { new IdWithName { Name = "OST_Doors" } }));
            // Excluding categories from Review adds a new view, taken below as the last one
            // listed.
            Assert.Equal(string.Empty, Broker("excludecategories", "a.rvt", "doors.xml", "/ViewId=" + review).error);
            Broker("views", "a.rvt", "views.xml");
            var excluded = Xml("views.xml").Elements("IdWithName").Last().Element("Id").Value;
            Broker("viewinfo", "a.rvt", "viewinfo.xml", "/ViewId=" + excluded);
            // Only walls remain in the new view's info, with 2 elements.
            Assert.Equal(new[] { "OST_Walls" }, Xml("viewinfo.xml").Descendants("Name").Select(n => n.Value));
            Assert.Equal("2", Xml("viewinfo.xml").Element("ElementsCount").Value);
            // Closes the model so other tests open a.rvt afresh.
            Broker("close", "a.rvt");
        }

        [Fact]
        public void CloseClosesAnOpenModelOnly()
        {
            Assert.Equal(string.Empty, Broker("open", "a.rvt").error);
            Assert.Equal(string.Empty, Broker("close", "a.rvt").error);
            // Open and close succeed once; a second close reports that the model is not open.
            Assert.Contains("'a.rvt' is not open.", Broker("close", "a.rvt").error);
        }

        [Fact]
        public void SaveWritesTheOpenModelToAnotherFile()
        {
            Broker("create3dview", "a.rvt", "Saved view");
            var (_, output, _) = Broker("save", "a.rvt", "b.rvt");
            // save writes the open model, including the new view, to b.rvt.
            Assert.Contains("Saved to b.rvt.", output);
            Assert.Contains("Saved view", File.ReadAllText(In("b.rvt")));
            Broker("close", "a.rvt");
        }

        [Fact]
        public void TranslateWritesTheExchangeFileThroughTheTranslationServer()
        {
            // /ATFMajorVersion=13 sets the version in the written exchange file, which holds 3
            // elements.
            var (_, output, error) = Broker("translate", "a.rvt", "a.atfxz", "/ATFMajorVersion=13", "/PROGRESS");
            Assert.Equal(string.Empty, error);
            Assert.Contains("Translated to a.atfxz", output);
            var exchange = JsonNode.Parse(File.ReadAllText(In("a.atfxz")));
            Assert.Equal("13", (string)exchange["version"]);
            Assert.Equal(3, exchange["elements"].AsArray().Count);
            // No progress asked: nothing printed; a solid modeller's format fails.
            File.WriteAllText(In("a.sss"), string.Empty);
            // Without /PROGRESS nothing is printed, yet the file is still written.
            Assert.Equal(string.Empty, Broker("incrementaltranslate", "a.rvt", "b.atfxz", "a.sss").output);
            Assert.True(File.Exists(In("b.atfxz")));
            // A .sat target fails, and stderr ends with the failure message.
            Assert.EndsWith("Translation failed.", Broker("translate", "a.rvt", "a.sat").error);
        }

        [Fact]
        public void CreateRvtMakesDirectShapesThatUpdateRvtReplaces()
        {
            // Deleted first so creatervt starts without an existing target.
            File.Delete(In("shapes.rvt"));
            Broker("translate", "a.rvt", "shapes.atfxz");
            // The same marker GUID goes to both creatervt and updatervt.
            const string marker = "{11111111-2222-3333-4444-555555555555}";
            // /DirectShapeCreationMode=0 is stored as TopLevelComponents on each shape.
            Assert.Equal(string.Empty, Broker("creatervt", "shapes.rvt", "shapes.atfxz", "/Metric", "/DirectShapeCreationMode=0", "/Guid=" + marker).error);
            Assert.Equal(string.Empty, Broker("updatervt", "shapes.rvt", "shapes.atfxz", "/Guid=" + marker).error);
            var shapes = JsonNode.Parse(File.ReadAllText(In("shapes.rvt")))["elements"].AsArray().Where(e => (string)e["class"] == "DirectShape").ToList();
            // Still 3 shapes after the update, one per translated element.
            Assert.Equal(3, shapes.Count);
            Assert.All(shapes, s => Assert.Equal("TopLevelComponents", (string)s["parameters"]["DirectShapeCreationMode"]));
            // A second creatervt on the existing file, without a GUID, is refused.
            Assert.Contains("Cannot update", Broker("creatervt", "shapes.rvt", "shapes.atfxz").error);
            // An exchange file of the real producer (binary) is not one the stand-in reads.
            File.WriteAllText(In("model.atfx"), "ATF");
            Assert.Contains("is not an exchange file", Broker("updatervt", "shapes.rvt", "model.atfx").error);
        }

        [Fact]
        public void WhatNeedsTheHostsRendererOrImportersIsRefused()
        {
            // Empty inputs are enough, since both verbs are refused.
            File.WriteAllText(In("a.dwg"), string.Empty);
            File.WriteAllText(In("options.xml"), "<Options />");
            // image and createrfa both report Unimplemented.
            Assert.Contains("Unimplemented", Broker("image", "a.rvt", "a.jpg", "/ViewId=1").error);
            Assert.Contains("Unimplemented", Broker("createrfa", "a.rfa", "a.dwg", "options.xml", "/Metric").error);
        }

        [Fact]
        public void CreateIfcExportsTheModelThroughTheHostProgram()
        {
            // /Version=IFC4x3 writes the schema name in capitals in the header, and the wall type
            // appears in the data.
            Assert.Equal(string.Empty, Broker("createifc", "a.rvt", "a.ifc", "/Version=IFC4x3").error);
            var ifc = File.ReadAllText(In("a.ifc"));
            Assert.Contains("FILE_SCHEMA(('IFC4X3'));", ifc);
            Assert.Contains("'Basic Wall'", ifc);
        }

        [Fact]
        public void InitChecksItsOptionsAndRefusesAnUnsignedHost()
        {
            // An unsupported language, and a process id that is not running, are each rejected
            // with their own message.
            Assert.Contains("Not supported language 'fr-FR'", Broker("init", m_host.Folder, "/LANGUAGE=fr-FR").error);
            Assert.Contains("Process with id=999999 is not running", Broker("init", m_host.Folder, "/PID=999999").error);
            // With a one-minute timeout init starts, then stops on the host's missing signature
            // and prints only the exception type.
            var (_, output, error) = Broker("init", m_host.Folder, "/TIMEOUT=00:01");
            Assert.Contains("Initializing RCE", output);
            // The host beside the broker carries no signature.
            Assert.Equal("CryptographicException", error);
        }

        [Fact]
        public void ShutdownStopsTheHost()
        {
            // shutdown prints its message and the host exits within ten seconds; the next broker
            // run starts a new host.
            Assert.Contains("Terminating RCE", Broker("shutdown").output);
            m_host.WaitForExit();
        }

        /// <summary>
        /// Runs over the InlineData. An .txt report target, an option without its leading slash or
        /// with two '=', IFC4, creation mode 3 and a five-second timeout are out of range. Mode 2
        /// is not implemented, a missing model is not found, and an empty ViewId is an
        /// ArgumentException.
        /// </summary>
        [Theory]
        [InlineData(typeof(ArgumentOutOfRangeException), "info", "a.rvt", "info.txt")]
        [InlineData(typeof(FileNotFoundException), "open", "missing.rvt")]
        [InlineData(typeof(ArgumentOutOfRangeException), "translate", "a.rvt", "a.atfxz", "ViewId=1")]
        [InlineData(typeof(ArgumentOutOfRangeException), "translate", "a.rvt", "a.atfxz", "/ViewId=1=2")]
        [InlineData(typeof(ArgumentOutOfRangeException), "createifc", "a.rvt", "a.ifc", "/Version=IFC4")]
        [InlineData(typeof(NotImplementedException), "creatervt", "new.rvt", "a.atfxz", "/DirectShapeCreationMode=2")]
        [InlineData(typeof(ArgumentOutOfRangeException), "creatervt", "new.rvt", "a.atfxz", "/DirectShapeCreationMode=3")]
        [InlineData(typeof(ArgumentOutOfRangeException), "init", ".", "/TIMEOUT=00:00:05")]
        [InlineData(typeof(ArgumentException), "viewinfo", "a.rvt", "v.xml", "/ViewId=")]
        public void AVerbsArgumentsAreCheckedBeforeTheHostIsCalled(Type exception, params string[] args)
        {
            var cwd = Environment.CurrentDirectory;
            // The processor runs in this process, so relative file names resolve against the
            // working directory, which is restored in finally.
            Environment.CurrentDirectory = m_host.Folder;
            // A minimal exchange file, so verbs reading a.atfxz find one and fail only on their
            // arguments.
            File.WriteAllText("a.atfxz", "{}");
            try
            {
                // The exception is recorded rather than thrown, and only its exact type is
                // compared.
                Assert.IsType(exception, Record.Exception(() => new CommandLineProcessor(args).Process()));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void ALanguageIsFoundByNameCodeOrLcidAmongTheEnginesLanguageFolders()
        {
            // A throwaway engine folder with language subfolders de-DE and xx-YY.
            var engine = Directory.CreateTempSubdirectory("rce").FullName;
            Directory.CreateDirectory(Path.Combine(engine, "de-DE"));
            Directory.CreateDirectory(Path.Combine(engine, "xx-YY"));
            // de-DE is found by culture name regardless of case, by its LCID 1031, or by its
            // three-letter name deu.
            Assert.Equal(1031, Utilities.FindLanguage(engine, "de-de"));
            Assert.Equal(1031, Utilities.FindLanguage(engine, "1031"));
            Assert.Equal(1031, Utilities.FindLanguage(engine, "deu"));
            // en-US has no folder, and an empty name matches nothing.
            Assert.Null(Utilities.FindLanguage(engine, "en-US"));
            Assert.Null(Utilities.FindLanguage(engine, ""));
        }
    }
}
