/*
 * Drives the model server's helper library directly, the way its server would call it, against a
 * throwaway server root in the temp folder. The constructor points the model path utilities
 * singleton at that root and registers it, together with a proxy manager whose peer root is a
 * sibling folder, in the shared class factory, so library code that resolves those interfaces
 * finds them. Each test then works one helper: the save and commit steps of transactional safety,
 * the model data transaction, resource locks, the upload tracker, the peer file downloader and the
 * debug switches. Dispose deletes the whole root folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Locks;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.SessionToken;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.TransactionalSafety;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Exceptions;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Utils;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Proxy;
using Autodesk.RevitServer.Enterprise.Common.Server.Helper;
using Autodesk.RevitServer.Enterprise.Common.Server.Helper.SyncAccess;
using Autodesk.Social.Core.InversionOfControl;
using Xunit;
using ServerTransactionalSafety = Autodesk.RevitServer.Enterprise.Common.Server.Helper.TransactionalSafety.TransactionalSafety;

namespace Tests
{
    // Part 003 is the on-premises model server's helper library: no part calls it (its server is not in the repo), so
    // these tests call it as that server would, over a server root folder of their own.
    public class ServerHelperTests : IDisposable
    {
        private const string ModelPath = "Projects/Tower.rvt";
        /// <summary>
        /// A fresh GUID per instance keeps test files apart, and xUnit builds a new instance of the
        /// class for every test, so each test gets its own root.
        /// </summary>
        private readonly string mRoot = Path.Combine(Path.GetTempPath(), "ServerHelperTests-" + Guid.NewGuid().ToString("N"));

        public ServerHelperTests()
        {
            // The utilities are a singleton and the same instance is registered below under both
            // interfaces, so lookups through the factory see this root too.
            ModelPathUtils.Instance.RootFolder = Path.Combine(mRoot, "server");
            CastleClassFactory.Instance.Register<IModelPathUtils>(ModelPathUtils.Instance);
            CastleClassFactory.Instance.Register<IPermissionPathUtils>(ModelPathUtils.Instance);
            // Peer servers are stood in by folders under peers; the downloader tests create a
            // node1 folder there to act as another server.
            CastleClassFactory.Instance.Register<IProxyManager>(new ProxyManager { PeerServerRootDir = Path.Combine(mRoot, "peers") });
        }

        public void Dispose()
        {
            // Guarded because a test that writes nothing leaves no root, and deleting a missing
            // folder throws DirectoryNotFoundException.
            if (Directory.Exists(mRoot))
                Directory.Delete(mRoot, true);
        }

        /// <summary>
        /// Resolved at each use, so it follows the root set in the constructor.
        /// </summary>
        private string ModelData => ModelPathUtils.Instance.GetModelDataPathUsingModelPath(ModelPath);

        [Fact]
        public void SaveCommitsTheUsersUploadedFilesIntoTheModelData()
        {
            var safety = new ServerTransactionalSafety { SharedUtils = new SharedUtils() };
            var bob = new UserName("bob");
            // The false flag asks for a plain save. The token names bob, the same user later
            // passed to CommitData, so the commit looks in the folder this upload goes to.
            safety.CreateDataFolder(new SaveRequestMessage(new ServiceSessionToken("bob", "bob", "pc", "s1"), false), ModelPath);
            string upload = safety.GetPathForFileUploadOrDownload(ModelPath, "elements.dat", new ServiceSessionToken("bob", "bob", "pc", "s1"));
            File.WriteAllText(upload, "v2");
            // Seeding v1 lets the test show that commit overwrote the existing model file rather
            // than skipping it.
            Directory.CreateDirectory(ModelData);
            File.WriteAllText(Path.Combine(ModelData, "elements.dat"), "v1");

            // Commit as version 2 with the plain-save flag; files reports the upload paths it
            // took, here just the one written above, and that upload is gone afterwards.
            safety.CommitData(ModelPath, bob, new VersionNumber(2), false, "", out List<string> files);

            Assert.Equal(new[] { upload }, files);
            Assert.Equal("v2", File.ReadAllText(Path.Combine(ModelData, "elements.dat")));
            Assert.False(File.Exists(upload));
        }

        [Fact]
        public void CreateNewCentralKeepsTheFirstPassUploadsForTheSecondPass()
        {
            var safety = new ServerTransactionalSafety { SharedUtils = new SharedUtils() };
            var bob = new UserName("bob");
            var token = new ServiceSessionToken("bob", "bob", "pc", "s1");
            // True starts the first pass of a create-new-central, as the pass check below confirms
            // for bob.
            safety.CreateDataFolder(new SaveRequestMessage(token, true), ModelPath);
            Assert.True(safety.IsInCreateNewCentralFirstPass(ModelPath, bob));
            string upload = safety.GetPathForFileUploadOrDownload(ModelPath, "first.dat", token);
            File.WriteAllText(upload, "1");

            // A second call with false for the same user moves the save from the first pass to the
            // second, and the first pass's upload survives the switch.
            safety.CreateDataFolder(new SaveRequestMessage(token, false), ModelPath);

            Assert.True(safety.IsInCreateNewCentralSecondPass(ModelPath, bob));
            Assert.False(safety.IsInCreateNewCentralFirstPass(ModelPath, bob));
            Assert.True(File.Exists(upload));
            // A file name that climbs out of the user's data folder gets no path.
            Assert.Null(safety.GetPathForFileUploadOrDownload(ModelPath, "../../x.dat", token));
        }

        [Fact]
        public void TheFirstPassCommitOfACreateNewCentralLeavesItsUploadsForTheSecondPass()
        {
            var safety = new ServerTransactionalSafety { SharedUtils = new SharedUtils() };
            var bob = new UserName("bob");
            var token = new ServiceSessionToken("bob", "bob", "pc", "s1");
            safety.CreateDataFolder(new SaveRequestMessage(token, true), ModelPath);
            string upload = safety.GetPathForFileUploadOrDownload(ModelPath, "first.dat", token);
            File.WriteAllText(upload, "1");
            Directory.CreateDirectory(ModelData);

            // Commit with the create-new-central flag set, as at the end of a first pass; the
            // assertions show the upload is kept and the next CreateDataFolder still reaches the
            // second pass.
            safety.CommitData(ModelPath, bob, new VersionNumber(1), true, "", out _);
            safety.CreateDataFolder(new SaveRequestMessage(token, false), ModelPath);

            Assert.True(safety.IsInCreateNewCentralSecondPass(ModelPath, bob));
            Assert.True(File.Exists(upload));
        }

        [Fact]
        public void AnotherUserAbortsASaveAndTheFlagNamesThem()
        {
            var safety = new ServerTransactionalSafety { SharedUtils = new SharedUtils() };
            // With no abort recorded the flag is false for bob; the out name is not checked in
            // that case.
            Assert.False(safety.IsDataSaveAborted(ModelPath, new UserName("bob"), out UserName none));

            // Argument order: the model, then the aborting user ann, then bob, whose save is
            // aborted.
            safety.AbortDataSave(ModelPath, new UserName("ann"), new UserName("bob"));

            Assert.True(safety.IsDataSaveAborted(ModelPath, new UserName("bob"), out UserName aborter));
            Assert.Equal(new UserName("ann"), aborter);
        }

        [Fact]
        public void ModelDataTransactionMovesWrittenFilesOnCommitAndPutsRemovedOnesBackOnRollback()
        {
            Directory.CreateDirectory(ModelData);
            string target = Path.Combine(ModelData, "a.dat");
            string old = Path.Combine(ModelData, "old.dat");
            File.WriteAllText(old, "old");
            // startWriting hands back a stream for the target, so the content goes through the
            // transaction rather than straight to the file.
            using (var transaction = ModelDataTransactionManager.createModelDataTransaction(ModelPath))
            {
                using (var stream = new StreamWriter(transaction.startWriting(target)))
                    stream.Write("new");
                // Removal is staged like writing: old.dat is still there until preCommit.
                transaction.startRemovingFiles(new[] { old });
                // preCommit already puts the new file in place and takes the removed one away, as
                // the next two assertions show, yet rollback can still undo both.
                transaction.preCommit(null);
                Assert.True(File.Exists(target));
                Assert.False(File.Exists(old));
                // Rolling back after preCommit deletes the written file and restores old.dat with
                // its content.
                transaction.rollback();
            }
            Assert.False(File.Exists(target));
            Assert.Equal("old", File.ReadAllText(old));

            using (var transaction = ModelDataTransactionManager.createModelDataTransaction(ModelPath))
            {
                using (var stream = new StreamWriter(transaction.startWriting(target)))
                    stream.Write("new");
                transaction.preCommit(null);
                // This time the preCommit state is made final.
                transaction.commit();
            }
            Assert.Equal("new", File.ReadAllText(target));
            // After commit, the Tx_Temp staging folder under model storage holds no leftover
            // subfolders.
            Assert.Empty(Directory.GetDirectories(Path.Combine(ModelPathUtils.Instance.GetModelStoragePathUsingModelPath(ModelPath), "Tx_Temp")));
        }

        [Fact]
        public void AnExclusiveLockHoldsOffOtherUsersUntilItIsReleased()
        {
            // The permissions folder is created before the central permissions resource of this
            // model is locked.
            Directory.CreateDirectory(ModelPathUtils.Instance.GetModelPermissionsPathUsingModelPath(ModelPath));
            var ann = new ResourceLock(ModelResourceId.CentralPermissions, ModelPath);
            // True asks for an exclusive lock; bob's and cid's false ask for shared ones.
            ann.lockResource(new UserName("ann"), true);
            var bob = new ResourceLock(ModelResourceId.CentralPermissions, ModelPath);
            // Bob's request runs on another thread because it blocks; not finishing within 600 ms
            // shows it is waiting on ann's exclusive lock.
            Task waiting = Task.Run(() => bob.lockResource(new UserName("bob"), false));
            Assert.False(waiting.Wait(600));

            ann.unlockResource(new UserName("ann"));

            // Once ann unlocks, bob's request goes through; the 10 s limit only bounds a hang.
            Assert.True(waiting.Wait(10000));
            // Shared locks stand side by side.
            var cid = new ResourceLock(ModelResourceId.CentralPermissions, ModelPath);
            Assert.True(Task.Run(() => cid.lockResource(new UserName("cid"), false)).Wait(2000));
            bob.Dispose();
            cid.Dispose();
        }

        [Fact]
        public void UploadTrackerKeepsFilesInProgressAndTheFailuresOfOthers()
        {
            Directory.CreateDirectory(mRoot);
            // The tracker file is named from a model name plus the tracker's own suffix, inside
            // the test root.
            var tracker = new AsyncUploadTracker(Path.Combine(mRoot, "Tower" + AsyncUploadTracker.sTrackerFileNameSuffix));
            tracker.AddFileInfo("a.dat");
            tracker.AddFileInfo("b.dat");
            // a.dat is added and then removed, so only b.dat stays in progress.
            tracker.RemoveFileInfo("a.dat");
            // The failure is logged for c.dat, which was never added, and is wrapped in a
            // data-lock-aborted fault.
            tracker.LogException("c.dat", new FaultException<DataLockAbortedFault>(new DataLockAbortedFault()));

            Assert.False(tracker.IsUploadInProgress("a.dat"));
            Assert.True(tracker.IsAnyUploadInProgress(out string inProgress));
            // In-progress names come back comma-joined, so a trailing comma is trimmed before
            // comparing.
            Assert.Equal("b.dat", inProgress.TrimEnd(','));
            var failure = Assert.Single(tracker.GetAllAsyncUploadStatusRecords(), r => r.RecordType == RecordTypes.Exception);
            // The fault is stored as the matching library exception, with the file name as its
            // message.
            Assert.IsType<DataStorageDataLockAbortedException>(failure.Exception);
            Assert.Equal("c.dat", failure.Exception.Message);
        }

        [Fact]
        public void FileDownloaderCopiesAFileFromAnotherServerAndLeavesNoPartOfAFailedOne()
        {
            // The file a peer named node1 serves: the peers root from the constructor, then the
            // node name, then the relative path.
            string peerFile = Path.Combine(mRoot, "peers", "node1", "Projects", "a.dat");
            Directory.CreateDirectory(Path.GetDirectoryName(peerFile));
            File.WriteAllText(peerFile, "content");
            string local = Path.Combine(mRoot, "local");

            // Arguments are the node and the local root, then two user names and a path relative
            // to both roots; the copy keeps that relative path under local.
            Assert.True(new FileDownloader("node1", local).DownloadFile("bob", "bob", Path.Combine("Projects", "a.dat")));
            Assert.Equal("content", File.ReadAllText(Path.Combine(local, "Projects", "a.dat")));

            // For a file the peer lacks, the download returns false and leaves nothing at the
            // local path.
            Assert.False(new FileDownloader("node1", local, 2).DownloadFile("bob", "bob", Path.Combine("Projects", "missing.dat")));
            Assert.False(File.Exists(Path.Combine(local, "Projects", "missing.dat")));
        }

        [Fact]
        public void FileDownloaderReplacesALongerEarlierCopyWhole()
        {
            string peerFile = Path.Combine(mRoot, "peers", "node1", "Projects", "a.dat");
            Directory.CreateDirectory(Path.GetDirectoryName(peerFile));
            File.WriteAllText(peerFile, "new");
            string copy = Path.Combine(mRoot, "local", "Projects", "a.dat");
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            // An earlier copy longer than the new content shows the download truncates the file
            // rather than overwriting only its first bytes, which would leave a tail.
            File.WriteAllText(copy, "an earlier, longer copy");

            Assert.True(new FileDownloader("node1", Path.Combine(mRoot, "local")).DownloadFile("bob", "bob", Path.Combine("Projects", "a.dat")));
            Assert.Equal("new", File.ReadAllText(copy));
        }

        [Fact]
        public void ServerDebugSwitchesReadTheLastIntegerLineOfTheirName()
        {
            // The ini file is read from beside the assembly that holds ServerDebugMode, so the
            // test writes it there and deletes it in finally.
            string ini = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ServerDebugMode).Assembly.CodeBase).LocalPath), "ServerDebug.ini");
            // With no ini file in place, transactional safety reports enabled.
            Assert.True(ServerDebugMode.IsTransactionalSafetyEnabled());
            // The lines mix a lowercase name, a non-integer value, a repeated name, an empty pair
            // and a zero.
            File.WriteAllLines(ini, new[] { "purgeolddataversions=0", "UploadDataInChunks=yes", "UploadAsyncToCentral=0", "UploadAsyncToCentral=2", "=", "EnablePermissionsData=0" });
            try
            {
                // purgeolddataversions=0 turns off a switch whose default is true, so names match
                // regardless of case.
                Assert.False(ServerDebugMode.IsEnabled(ServerDebugMode.PurgeOldDataVersions, true));
                // The non-integer yes leaves this switch off.
                Assert.False(ServerDebugMode.IsEnabled(ServerDebugMode.UploadDataInChunks, false));
                // Of the two UploadAsyncToCentral lines the later one, 2, counts, so the switch is
                // on.
                Assert.True(ServerDebugMode.IsEnabled(ServerDebugMode.UploadAsyncToCentral, false));
                Assert.True(ServerDebugMode.IsEnabled(ServerDebugMode.EnablePermissionsData, true));
            }
            finally
            {
                File.Delete(ini);
            }
        }
    }
}
