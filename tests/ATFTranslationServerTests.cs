/*
 * Drives the translation server add-in through a test host. Each test starts a session with that
 * add-in, opens a four-element model, runs a command string and checks the reply. The first test
 * also reads the written exchange file back as JSON. The geometry test compares blob counts with
 * and without a view that hides doors. The failure test tells a false answer apart from a host
 * exception, which comes back as its type and message.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class ATFTranslationServerTests
    {
        /// <summary>
        /// View 2 lists OST_Doors in HiddenCategories, so translating through it drops element 4.
        /// The two views are not counted among the translated elements, as the expected categories
        /// and blob counts show.
        /// </summary>
        private static JObject Model() => TestHost.Model(
            JObject.FromObject(new { id = 1, @class = "View3D", category = "OST_Views", name = "{3D}" }),
            JObject.FromObject(new { id = 2, @class = "View3D", category = "OST_Views", name = "No doors", parameters = new { HiddenCategories = "OST_Doors" } }),
            JObject.FromObject(new { id = 3, @class = "Element", category = "OST_Walls", name = "Basic Wall", parameters = new { Length = 12.5 } }),
            JObject.FromObject(new { id = 4, @class = "FamilyInstance", category = "OST_Doors", name = "Single Door", points = new[] { new[] { 4.0, 0.0, 0.0 } } }));

        /// <summary>
        /// A random name per call keeps tests from reading each other's files. The extension picks
        /// the target format: .atfxz is written, .sat is refused.
        /// </summary>
        private static string Output(string extension) => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);

        [Fact]
        public void TheHostsTranslationWritesTheModelThroughTheServer()
        {
            var output = new StringWriter();
            var file = Output(".atfxz");
            using (var session = TestHost.Start(output, "ATFTranslationServer"))
            {
                session.Open(Model());
                // Options follow the path after a comma as key=value. ATFMajorVersion=13 is
                // expected back as the file's version string.
                Assert.Equal("translated", session.Run($"ATF_TRANSLATE:{file},ATFMajorVersion=13"));
            }
            var exchange = JObject.Parse(File.ReadAllText(file));
            Assert.Equal("13", (string)exchange["version"]);
            Assert.Equal(new[] { "OST_Walls", "OST_Doors" }, exchange["elements"].Select(e => (string)e["category"]));
            Assert.Equal("12.5", (string)exchange["elements"][0]["parameters"]["Length"]);
            Assert.Contains("goes to ATFTranslationServer", output.ToString());
        }

        [Fact]
        public void TheGeometryTranslationHandsBackABlobPerElementLessTheViewsHiddenCategories()
        {
            using (var session = TestHost.Start(new StringWriter(), "ATFTranslationServer"))
            {
                session.Open(Model());
                Assert.StartsWith("translated: 2 blobs", session.Run("ATF_TRANSLATE_GEOMETRY"));
                // Worked counts: the whole model gives 2 blobs, the wall and the door. With
                // ViewId=2 the door's category is hidden, which leaves 1.
                Assert.StartsWith("translated: 1 blobs", session.Run("ATF_TRANSLATE_GEOMETRY:ViewId=2"));
            }
        }

        [Fact]
        public void AFailedTranslationIsFalseAndAHostErrorReachesTheHost()
        {
            var file = Output(".sat");
            using (var session = TestHost.Start(new StringWriter(), "ATFTranslationServer"))
            {
                session.Open(Model());
                // The producer can't write a solid modeller's format: the server answers false.
                Assert.Equal("not translated", session.Run($"ATF_TRANSLATE:{file}"));
                // A false answer leaves no file behind.
                Assert.False(File.Exists(file));
                // A host exception (no such view) is not turned into false.
                Assert.Equal("failed: ArgumentException: No view 99 in the document.", session.Run($"ATF_TRANSLATE:{Output(".atfxz")},ViewId=99"));
            }
        }
    }
}
