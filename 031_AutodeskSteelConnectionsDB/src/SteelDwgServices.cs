using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Autodesk.AdvanceSteel.ASSettings;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ASRealDWGLoader;
using Autodesk.AdvanceSteel.Modeler;
using ObjectId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId;
using Document = Autodesk.AdvanceSteel.DocumentManagement.Document;

using Autodesk.SteelConnections.ASRvtModeler;

using Autodesk.SteelConnectionsDB.Utils;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.SqlLocalDB;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// Process-wide singleton that starts the Advance Steel engine on first use through Instance
    /// and prepares the shared content databases under a named mutex. It also opens, saves and
    /// closes the drawing databases attached to documents. Its database handlers feed _extChanges
    /// and post connection warnings.
    /// </summary>
    internal class SteelDwgServices : IDisposable
    {
        /// <summary>
        /// Singleton instance
        /// </summary>
        private static SteelDwgServices _has = new SteelDwgServices();

        /// <summary>
        /// A share inter-process mutex to synchronize access of all steel connections processes
        /// (from all documents) while preparing the databases.
        /// </summary>
        private Mutex _prepareDatabasesMutex;

        /// <summary>
        /// Has this instance been initialized ?
        /// </summary>
        private bool _bInitialized;

        /// <summary>
        /// True while the AS framework is being initialized
        /// </summary>
        private bool _bDuringASInitialization;


        /// <summary>
        /// Since the default database is created by steel services, it's destroyed when they
        /// terminate. At this point, no more dwgs can be loaded. More attempt to enable steel
        /// in dwgs (that are open after we terminate) fail. So we keep this object alive and
        /// clean it when the loaded terminates
        /// </summary>
        private ASRealDWGEnabler _enabler;

        /// <summary>
        /// Returns the steel database (temporary) instance
        /// </summary>
        internal Autodesk.AdvanceSteel.CADLink.Database.Database DefaultDb { get; set; }

        /// <summary>
        /// Returns the transient to persistent changes updater instance
        /// </summary>
        internal ChangesFromExt Changes
        {
            get
            {
                return _extChanges;
            }
        }

        /// <summary>
        /// Returns an enabler instance
        /// </summary>
        internal ASRealDWGEnabler Enabler
        {
            get
            {
                return _enabler;
            }
        }

        /// <summary>
        /// Private constructor, to instantiate a default services
        /// </summary>
        SteelDwgServices()
        {
            // Named and not initially owned. Every process that opens this name gets the same
            // kernel mutex, which serializes content preparation across processes and documents.
            _prepareDatabasesMutex = new Mutex(false, "Autodesk_Revit_SteelConnections_SHARED_Mutex_PrepareDatabases_{9A8D4C77-3C30-4AE3-B8BB-76293B5BFCE3}");
        }

        /// <summary>
        /// Obtain and initialize the default instance
        /// </summary>
        public static SteelDwgServices Instance
        {
            get
            {                
                // Returns null after Stop. The first access runs the full startup; later accesses
                // return at once because _bInitialized is already set.
                if (_has != null)
                {
                    // initialize AS services when somebody access them
                    _has.InitFramework();
                }
                
                return _has;
            }
        }

        /// <summary>
        /// Stops the steel services helper
        /// </summary>
        public static void Stop()
        {
            // Disposes once and clears the field, so a second call does nothing.
            if (_has != null)
            {
                _has.Dispose();
                _has = null;
            }
        }

        /// <summary>
        /// Initializes the (singleton) steel services
        /// </summary>
        private void InitFramework()
        {
            // Instance calls InitFramework, so any access to Instance from code run during startup
            // would re-enter here. The flag turns that into an assertion instead of a second
            // start.
            SCAssert.Assert(!_bDuringASInitialization, "How did we end up here while initializing the AS Framework");
            if (!_bInitialized)
            {
                bool isPrimaryProcess = Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().IsPrimaryProcess();

                // Used to estimate how fast the machine is,
                // only needed for the secondary process
                System.Diagnostics.Stopwatch stopwatch = null;
                // The stopwatch exists only when not primary. The read after the try uses the same
                // condition, so it is never null there.
                if (!isPrimaryProcess)
                {
                    stopwatch = System.Diagnostics.Stopwatch.StartNew(); 
                }

                // Set before the try so that a failed start is not retried: later calls to
                // Instance get the partly initialized object back. It also makes Dispose call
                // StopExtRealDWG even when startup threw.
                _bInitialized = true;
                _bDuringASInitialization = true;

                try
                {
                    ExtRevitDwgHost.StartExtRealDwg();

                    HelperMethods.EnsureAddinEnvironmentSet();

                    // Exceptions from this inner block only show the message box in the primary
                    // process. Execution then continues, so the Revit environment setup, the
                    // default database, the enabler and the external resolver are still created
                    // after a failed engine load.
                    try
                    {
                        // --- prepare the databases
                        PrepareDatabases();

                        ApplicationUtilities.WriteJournalComment("Init AS: Databases prepared");

                        // --- initialize the Managed Components
                        Autodesk.AdvanceSteel.ASServicesMgd.InitializeManagedComponents();

                        ApplicationUtilities.WriteJournalComment("Init AS: Managed components initialized");

                        // store the culture info of the active thread
                        System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture.Clone() as System.Globalization.CultureInfo;
                        System.Globalization.CultureInfo uiculture = System.Threading.Thread.CurrentThread.CurrentUICulture.Clone() as System.Globalization.CultureInfo;

                        // Must stay between the culture clone and the restore. The thread cultures
                        // are reset to the clones afterwards, so any culture change made by this
                        // call is dropped.
                        acdbInitializeManagedLayer();

                        // restore the culture info after acdbInitializeManagedLayer call is finished
                        // because it MAY change the info
                        System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                        System.Threading.Thread.CurrentThread.CurrentUICulture = uiculture;

                        acdbSetDefaultAcGiContext(IntPtr.Zero);


                        Loader.LoadAdvanceSteel(false);

                        _has.InitializeRevitModeler();

                        ActiveConstructionElement.setConstructionUpdateValidator(new SteelModelUpdateValidator());

                        Autodesk.AdvanceSteel.Utils.Utils.ForceOnFeaturesVisibility();

                        if (ApplicationUtilities.IsDebugModeEnabled("SteelConnectionsSimulateSteelInitFailure"))
                        {
                            throw new Exception("Simulate failure to initialize the Steel services to verify that user gets a warning.");
                        }
                    }
                    catch (Exception)
                    {
                        // If the current process is the primary process, the AS-Engine failed to initialize
                        // notify the user about it.

                        if (Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().IsPrimaryProcess())
                        {
                            // inform the user that an error has occurred
                            MessageBox.Show(Properties.Resources.RvtExtWarning_ASEngineFailedToLoad, "",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                        }
                    }

                    // Configure a few settings to make sure the RealDWG loader works well
                    // within Revit.
                    SetupEnvironmentForRevit();

                    // create a default database instance
                    DefaultDb = Autodesk.AdvanceSteel.CADLink.Database.Database.CreateDatabase(true, true);

                    // create and activate the enabler
                    _enabler = new ASRealDWGEnabler(DefaultDb, false);

                    // register the external resolver
                    ExternalConElement.RegisterExternalResolver( new ExternalElementResolverImpl() );


                    // Revit is kind of weird in that the directories are not set properly until later
                    // that's why we update the directory just before using it
                    ThirdPartyConnectionsPathLoader.UpdateJointPathFromUserData();
                }
                catch (Exception exc)
                {
                    // If the current process is the primary process, the AS-Engine failed to initialize
                    // notify the user about it.

                    if (Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().IsPrimaryProcess())
                    {
                        // inform the user that an error has occurred
                        MessageBox.Show(Properties.Resources.RvtExtWarning_ASEngineFailedToLoad, "",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                    }
                    else
                    {
                        // Secondary processes show no dialog; the failure goes only to the
                        // assertion.
                        SCAssert.Assert(false, exc);
                    }
                }

                if (!isPrimaryProcess)
                {
                    stopwatch.Stop();

                    // Secondary processes only. This is the elapsed startup time in 2 s units,
                    // rounded up. Example: 4500 ms gives ceil(2.25) = 3, 1500 ms gives 1, and 0 ms
                    // gives 0, which the check below raises to the minimum of 1.
                    SteelHeart.Instance.MachinePerformanceFactor = 
                        Math.Ceiling(stopwatch.ElapsedMilliseconds / 2000.0);

                    if (SteelHeart.Instance.MachinePerformanceFactor < 1)
                    {
                        SteelHeart.Instance.MachinePerformanceFactor = 1;
                    }
                }

                // Reached on both paths, since both catches swallow their exceptions.
                _bDuringASInitialization = false;
            }
        }

        
        #region "DLL Import"

        /// <summary>
        /// Bound by the C++ decorated export name, so the string must match the export exactly.
        /// </summary>
        [DllImport("acdb25.dll", EntryPoint = "?acdbInitializeManagedLayer@@YAJXZ")]
        static extern int acdbInitializeManagedLayer();

        [DllImport("acdbmgd.dll", EntryPoint = "Initialize")]
        static extern int Initialize();

        [DllImport("Kernel32.dll", EntryPoint = "LoadLibrary", 
            CharSet = System.Runtime.InteropServices.CharSet.Ansi,
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        static extern IntPtr LoadLibrary
            ([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]string lpFileName);

        [DllImport("Kernel32.dll", EntryPoint = "GetProcAddress",
            CharSet = System.Runtime.InteropServices.CharSet.Ansi,
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        static extern IntPtr GetProcAddress(IntPtr hModule,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]string lpProcName);

        [DllImport("acdb25.dll", EntryPoint = "acdbSetDefaultAcGiContext", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr acdbSetDefaultAcGiContext(IntPtr context);
        /* ==============================================================
         * SetupEnvironmentForRevit
         * Configure a few settings to make sure the RealDWG loader works well
         * within Revit.
         */
        [DllImport("ASRealDWGLoaderMgd.dll", EntryPoint = "SetupEnvironmentForRevit")]
        public static extern int SetupEnvironmentForRevit();
        #endregion

        /// <summary>
        /// Prepare (create or update) the database
        /// </summary>
        internal static void PrepareDatabases()
        {
            // Uses the singleton field directly rather than Instance, so it does not trigger
            // InitFramework.
            _has.PrepareAdvanceSteelDatabases();
        }

        /// <summary>
        /// Locks the mutex
        /// </summary>
        private void LockMutex()
        {
            // Waits in 500 ms slices until the mutex is obtained, so it blocks for as long as
            // another process holds the lock. Exceptions are reported to SCAssert and the loop
            // keeps waiting.
            try
            {
                bool bLocked = false;
                while (!bLocked)
                {
                    try
                    {
                        bLocked = _prepareDatabasesMutex.WaitOne(500);
                    }
                    catch (Exception exMutex)
                    {
                        _prepareDatabasesMutex.ReleaseMutex();
                        SCAssert.Assert(false, exMutex);
                    }
                }
            }
            catch (Exception exM)
            {
                SCAssert.Assert(false, exM);
            }

        }

        /// <summary>
        /// Unlocks the mutex
        /// </summary>
        private void UnlockMutex()
        {
            // Must run on the thread that ran LockMutex, because Mutex.ReleaseMutex throws when
            // the calling thread does not own it.
            _prepareDatabasesMutex.ReleaseMutex();
        }

        /// <summary>
        /// Reads the build number (first line) from the given file
        /// </summary>
        /// <param name="fullFilePath"></param>
        /// <returns></returns>
        private string GetBuildNumber(string fullFilePath)
        {
            // Returns an empty string when the file is missing, empty or unreadable: ReadLine
            // returns null on an empty file, and the resulting exception is caught. Only trailing
            // spaces are trimmed, so tabs stay part of the value.
            string buildNumber = "";
            try
            {
                if (System.IO.File.Exists(fullFilePath))
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(fullFilePath))
                    {
                        buildNumber = reader.ReadLine().TrimEnd(' ');
                    }
                }
            }
            catch (Exception ex)
            {
                SCAssert.Assert(false, ex);
            }

            return buildNumber;
        }

        /// <summary>
        /// Prepare the Advance Steel databases.
        /// The Steel Connections content is delivered as a compressed zip file
        /// that needs to unpacked before use. The zip file is versioned using a
        /// build number file that needs to match the build number file extracted
        /// from the zip. All processes accessing the unpacked folder
        /// are synchronized via a mutex.
        /// </summary>
        private void PrepareAdvanceSteelDatabases()
        {
            string strDirSeparatorString = System.IO.Path.DirectorySeparatorChar.ToString();
            char[] dirSeparatos = new char[] { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };

            // DataPath is the root of all Advance Steel content
            string strASPath = ASSettingsHandler.Instance.GetValue(ASSettingsUtils.ASSettingsPath_MachineEnvironment, "DataPath", "").ToString().TrimEnd(dirSeparatos);
            // SteelConndection data root folder
            string strSCPath = ASSettingsHandler.Instance.GetValue(ASSettingsUtils.ASSettingsPath_MachineEnvironment, "SteelConnectionsDataPath", "").ToString().TrimEnd(dirSeparatos);
            // last component of the steel connection content path should be the version string
            string scContentVersion = strSCPath.Split(dirSeparatos, StringSplitOptions.RemoveEmptyEntries).Last();

            // Path layout example: with SteelConnectionsDataPath "D:\Content\SC\V1\", trimming
            // gives "D:\Content\SC\V1" and the version "V1". The zip is then
            // "D:\Content\SC\V1\SteelConnections_V1.zip", and the reference build number file is
            // "D:\Content\SC\AS_ContentBuildNumber.txt". An empty setting leaves no path
            // components, so Last() throws before the mutex is taken and the exception reaches the
            // inner catch of InitFramework.
            string strSCContentZip = strSCPath + strDirSeparatorString + "SteelConnections_" + scContentVersion + ".zip";

            string strBuildNumberPath = System.IO.Directory.GetParent(strSCPath).FullName;

            // name of build number file in content with embedded content version
            string strBuildNumberFileName = "AS_ContentBuildNumber.txt";

            // full file name of the build number file in the steel connection content
            string strSteelConnectionsBuildNumberFile = strBuildNumberPath + strDirSeparatorString + strBuildNumberFileName;

            // full file name of the build number file in the AS content
            string strASBuildNumberFile = strASPath + strDirSeparatorString + strBuildNumberFileName;

            string dbContentBuildNumber = string.Empty;
            string unpackedDbBuildNumber = string.Empty;

            // Content counts as installed only when the reference build number file exists. The
            // unpacked number is read only in that case; otherwise it stays empty.
            bool sContentInstalled = true;

            // Get the build numbers
            if (System.IO.File.Exists(strSteelConnectionsBuildNumberFile))
            {
                dbContentBuildNumber = GetBuildNumber(strSteelConnectionsBuildNumberFile);
                unpackedDbBuildNumber = GetBuildNumber(strASBuildNumberFile);
            }
            else
            {
                sContentInstalled = false;
                SCAssert.Assert(false, string.Format("Cannot find file {0} ! Steel Connections content might not be properly installed !", strSteelConnectionsBuildNumberFile));
            }

            // synchronize all processes accessing and potentially updating the content
            LockMutex();
            try
            {

            // Testing Database Connection
            bool dbHealth = CheckSQLInstance();

            bool bDatabaseExtractionFailed = false;

            // A blank or unreadable reference build number skips unpacking and only raises an
            // assertion. The existing databases are used as they are.
            if (sContentInstalled && !string.IsNullOrWhiteSpace(dbContentBuildNumber))
            {
                // The comparison ignores case, so "B12a" matches "b12A".
                if (!dbContentBuildNumber.Equals(unpackedDbBuildNumber, StringComparison.InvariantCultureIgnoreCase))
                {
                    try
                    {
                        // since the mutex is locked we need to peform the 'build number' check again
                        // since the BN might have changed while waiting for the lock to engage
                        unpackedDbBuildNumber = GetBuildNumber(strASBuildNumberFile);

                        // The first read happened before the lock was taken. This re-read decides,
                        // because another process may have finished unpacking while this one
                        // waited.
                        if (!dbContentBuildNumber.Equals(unpackedDbBuildNumber, StringComparison.InvariantCultureIgnoreCase))
                        {
                            ApplicationUtilities.WriteJournalComment(
                                string.Format("Updating Steel Connections content from {0} to {1}", unpackedDbBuildNumber, dbContentBuildNumber));

                            if (System.IO.File.Exists(strSCContentZip))
                            {
                                // Old databases are detached and deleted first, so extraction
                                // writes over files that are no longer attached.
                                CleanUpExistingDataBases(strASPath);

                                // Unpack the databases
                                string unpackDbMessage = string.Format("Unpack Steel Connections databases to {0}.", strASPath);
                                ApplicationUtilities.WriteJournalComment(unpackDbMessage);

                                using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.OpenRead(strSCContentZip))
                                {
                                    foreach (var entry in zip.Entries)
                                    {
                                        // Every entry is written directly below DataPath under its
                                        // archive path, overwriting existing files.
                                        entry.ExtractToFile(strASPath + strDirSeparatorString + entry.FullName, true);
                                    }
                                }

                                // Copied only after every entry was extracted. If extraction
                                // throws, the unpacked build number stays old, so the next start
                                // sees a mismatch and unpacks again.
                                CopyFile(strSteelConnectionsBuildNumberFile, strASBuildNumberFile);
                            }
                            else
                            {
                                // Something's wrong, we can't upgrade the database. Make a note, alert the user.

                                bDatabaseExtractionFailed = true;

                                SCAssert.Assert(false, string.Format("Cannot find {0}", strSCContentZip));
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        SCAssert.Assert(false, "Database unpacking error", e);
                        bDatabaseExtractionFailed = true;
                    }
                }
            }
            else if (sContentInstalled)
            {
                SCAssert.Assert(false, string.Format("Invalid Steel Connections content build number {0} in {1}",
                    dbContentBuildNumber, strSteelConnectionsBuildNumberFile));
            }

            // Updates and patches run only with a healthy SQL instance and no failed extraction,
            // and updates always run before patches. A missing reference build number file does
            // not block them.
            if (dbHealth && !bDatabaseExtractionFailed)
            {
                // all DB available, misc other tasks
                TestDatabaseConnections();

                // Update all databases.
                ASRepository.Migration.DatabaseUpdater.Instance.UpdateAllASDatabases();
                // ...and then perform patches
                ASRepository.Migration.DatabaseUpdater.Instance.PatchAllASDatabases();
            }

            }
            finally
            {
                // Releases the lock taken before CheckSQLInstance, also when a step throws. The SQL
                // instance check, unpacking, updates and patches all run while it is held.
                UnlockMutex();
            }
        }


        /// <summary>
        /// Clean up existing DataBases prior to unpackung new database content
        /// </summary>
        /// <param name="strPath"></param>
        private void CleanUpExistingDataBases(string strPath)
        {
            // Errors are reported and swallowed, so unpacking goes ahead even when some databases
            // could not be removed.
            try
            {
                // Detach existing databases.
                string[] files = System.IO.Directory.GetFiles(strPath, "*.ldf", System.IO.SearchOption.TopDirectoryOnly);
                ASRepository.IDatabase db = ASRepository.DatabaseFactory.CreateDatabase();
                foreach (var file in files)
                {
                    // Pairs each log file with its data file by name, for example "Mat.ldf" with
                    // "Mat.mdf".
                    string mdf = file.Replace(".ldf", ".mdf");
                    // A log file that can be deleted is taken as not attached, and its data file
                    // is deleted directly. When the delete fails, the database is detached first.
                    // Both files are deleted only if DetachDatabase returns nonzero; otherwise
                    // they are left in place.
                    if (!DeleteFile(file))
                    {
                        int ret = db.DetachDatabase(new ASRepository.DbFile(mdf), false);
                        if (ret != 0)
                        {
                            DeleteFile(mdf);
                            DeleteFile(file);
                        }

                    }
                    else
                    {
                        DeleteFile(mdf);
                    }
                }
            }
            catch (Exception e)
            {
                SCAssert.Assert(false, "Database cleanup error", e);
            }
        }

        /// <summary>
        /// Test the connection and perform migration / diagnose
        /// </summary>
        internal void TestDatabaseConnections()
        {
            var msg = string.Format("Testing connection to Steel Connections databases...");
            ApplicationUtilities.WriteJournalComment(msg);

            // Stays true unless an exception occurs or, with EnableAudit on, the diagnosis returns
            // text. Failed connections alone never clear it.
            bool bHealth = true;
            StringBuilder combinedMsg = new StringBuilder();

            try
            {
                var enums = new List <ASRepository.eDatabase>()
                {
                    ASRepository.eDatabase.AS_MaterialsPath,
                    ASRepository.eDatabase.AS_CompDataPath,
                    ASRepository.eDatabase.AS_DiamForDefaultCalcParamsPath,
                    ASRepository.eDatabase.AS_CatalogPath,
                    ASRepository.eDatabase.AS_BoltSelectionPath,
                    ASRepository.eDatabase.AS_AutoConnectionPath,
                    ASRepository.eDatabase.AS_ConstraintPath,
                    ASRepository.eDatabase.AS_ConnectionTemplatesPath,
                    ASRepository.eDatabase.AS_SplicingPath
                };

                var db = ASRepository.DatabaseFactory.CreateDatabase();

                foreach(var operationalDB in enums)
                {
                    string msgEx = "";
                    // A result of 0 is treated as a failed connection. On failure the database
                    // file, if present, is detached and the connection is tested once more.
                    if (db.TestConnection(operationalDB, ref msgEx) == 0)
                    {
                        combinedMsg.AppendLine($"Test connection exception 1 error for {operationalDB.ToString()} database: {msgEx}");
                        bool ok = false;
                        var path = db.GetDatabasePath(operationalDB);
                        if (System.IO.File.Exists(path))
                        {
                            ok = true;
                            var dbFile = new ASRepository.DbFile(path);
                            // Only the second TestConnection decides whether the database counts
                            // as recovered.
                            int ret = db.DetachDatabase(dbFile, false);
                            if (db.TestConnection(operationalDB, ref msgEx) == 0)
                            {
                                combinedMsg.AppendLine($"Test connection exception 2 error for {operationalDB.ToString()} database: {msgEx}");
                                ok = false;
                            }
                        }
                        else
                        {
                            combinedMsg.AppendLine($"Database connection error for {operationalDB.ToString()} could not find file here: {path}");
                        }

                        // Diagnosis runs only with EnableAudit on, and only for databases that did
                        // not recover.
                        if (!ok && SteelDwgSettingsManager.Instance.EnableAudit)
                        {
                            string strConnection = ASRepository.DatabaseDiagnose.GetConnectionString(operationalDB);
                            if (!string.IsNullOrWhiteSpace(strConnection))
                            {
                                string diagnose = ASRepository.DatabaseDiagnose.Diagnose(strConnection);
                                if (!string.IsNullOrWhiteSpace(diagnose))
                                {
                                    combinedMsg.AppendLine($"Database connection error for {operationalDB.ToString()} database: {diagnose}");
                                    bHealth = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                combinedMsg.AppendLine($"Database connections diagnose error: {e.Message}");
                bHealth = false;
            }

            // Without EnableAudit nothing collected here is reported or dumped.
            if (!bHealth)
            {
                // Seems something is wrong. Let's dump the LocalDB logs if Steel Connections is in 'debug' mode.

                if (SteelDwgSettingsManager.Instance.EnableAudit)
                {
                    DumpSQLLogs();

                    if (combinedMsg.Length > 0)
                    {
                        SCAssert.Assert(false, combinedMsg.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Gets SQL instance error log and SCDB related events from system event log
        /// and dumps them into the current directory
        /// </summary>
        private void DumpSQLLogs()
        {
            // local app data folder
            var localAppDataFullPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // sql server instance managers
            var sqlDbManFolderName = @"Microsoft\Microsoft SQL Server Local DB\Instances";

            // our sc instance name
            string dbInstanceName = ASSettingsUtils.DefaultSQLServerLocalDbInstanceName;

            // full path to the instance error log
            string strSourcePath = System.IO.Path.Combine(localAppDataFullPath, sqlDbManFolderName, dbInstanceName, @"error.log");

            // destination folder to copy
            string destFolder = System.IO.Directory.GetCurrentDirectory();

            // message
            string message = $"Copying sql instance error log from \"{strSourcePath}\" to \"{destFolder}\\error.log\"";
            // Files are copied into the process working directory under fixed names, overwriting
            // earlier dumps. Every copy or read failure is ignored.
            ApplicationUtilities.WriteJournalComment($"Cyborg: {message}");

            // copy the error.log
            try
            {
                System.IO.File.Copy(strSourcePath, "error.log", true);
            }
            catch (Exception)
            {
                // failed to copy the error.log
            }

            // now do the same with DatabaseConnectionErrors.log

            char[] dirSeparatos = new char[] { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };

            // DataPath is the root of all Advance Steel content
            string strASPath = ASSettingsHandler.Instance.GetValue(ASSettingsUtils.ASSettingsPath_MachineEnvironment, "DataPath", "").ToString().TrimEnd(dirSeparatos);

            string dbConnectionErrorsLogPath = System.IO.Path.Combine(strASPath, "DatabaseConnectionErrors.log");

            if(System.IO.File.Exists(dbConnectionErrorsLogPath))
            {
                try
                {
                    ApplicationUtilities.WriteJournalComment($"Copy DatabaseConnectionErrors.log");
                    System.IO.File.Copy(dbConnectionErrorsLogPath, "DatabaseConnectionErrors.log", true);
                }
                catch(Exception)
                {
                }
            }

            // now dump the related events from event log

            try
            {
                var appLog = new System.Diagnostics.EventLog("Application");
                string SQLLocalDBEventSource = "SQLLocalDB";

                ApplicationUtilities.WriteJournalComment("Preparing event logs");

                // Only Error entries whose source contains "SQLLocalDB" are kept. events.log is
                // written only when at least one entry matches.
                var events = appLog.Entries.
                    Cast<System.Diagnostics.EventLogEntry>().
                    Where(x => x.Source.Contains(SQLLocalDBEventSource) && 
                    x.EntryType == System.Diagnostics.EventLogEntryType.Error).
                    Select(x => new { x.Source, x.Message, x.TimeGenerated }).
                    ToList();

                if(events.Count > 0)
                {
                    ApplicationUtilities.WriteJournalComment("Writing event logs");

                    using (System.IO.TextWriter tw = new System.IO.StreamWriter("events.log"))
                    {
                        foreach (var e in events)
                        {
                            tw.WriteLine(e.TimeGenerated.ToString() + "; " + e.Source);
                            tw.WriteLine(e.Message);
                            tw.WriteLine("----------------------------------------------------");
                        }
                        tw.Close();
                    }
                }
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Check if the current SC SQL instance is healthy, try to repair it otherwise.
        /// </summary>
        internal bool CheckSQLInstance()
        {
            string dbInstanceName = ASSettingsUtils.DefaultSQLServerLocalDbInstanceName;

            string msg = string.Format("Checking SQL instance {0} health...", dbInstanceName);
            ApplicationUtilities.WriteJournalComment(msg);

            // The instance is verified first and repaired only if verification fails or throws.
            // The final state is returned, and PrepareAdvanceSteelDatabases skips updates when it
            // is false.
            var asSQLDbMan = new LocalDbInstanceManagerMgd(dbInstanceName);

            StringBuilder combinedMsg = new StringBuilder();

            bool isInstanceOK = false;

            try
            {
                isInstanceOK = asSQLDbMan.verifyInstanceHealth();
            }
            catch(Exception e)
            {
                isInstanceOK = false;
                combinedMsg.AppendLine("Failed to verify SQLLocalDb instance:" + e.Message);
            }

            if (isInstanceOK == false)
            {
                msg = string.Format("SQL instance {0} is missing or is malfunctioning. Try to repair...", dbInstanceName);
                ApplicationUtilities.WriteJournalComment(msg);

                try
                {
                    isInstanceOK = asSQLDbMan.repairInstance();
                }
                catch(Exception e)
                {
                    isInstanceOK = false;
                    combinedMsg.AppendLine("Failed to repair SQLLocalDb instance" + e.Message);
                }

                msg = isInstanceOK ? "SQL instance was successfully repaired." : "SQL instance could not be repaired.";
                ApplicationUtilities.WriteJournalComment(msg);
            }

            if (isInstanceOK == false)
            {
                if (SteelDwgSettingsManager.Instance.EnableAudit)
                {
                    DumpSQLLogs();
                }

                // Inserted at index 0 so the warning leads the collected exception texts in the
                // single assertion below.
                combinedMsg.Insert(0, "SQLLocalDB instance is malfunctioning.\nExpect crashes when using steel functionalities in Revit.\n Please stop the current Revit session !");
            }

            // A verification exception is still reported here even when the repair then succeeds.
            if (combinedMsg.Length > 0)
            {
                SCAssert.Assert(false, combinedMsg.ToString());
            }

            return isInstanceOK;
        }

        /// <summary>
        /// Delete a file (protected from unexpected exception)
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        private static bool DeleteFile(string strPath)
        {
            // File.Delete does not throw for a missing file, so a path that does not exist also
            // returns true. False means the delete threw, for example on a file in use.
            bool result = false;
            try
            {
                System.IO.File.Delete(strPath);
                result = true;
            }
            catch (System.Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Copies a file (protected from unexpected exception)
        /// </summary>
        /// <param name="strSourcePath"></param>
        /// <param name="strDestPath"></param>
        private static void CopyFile(string strSourcePath, string strDestPath)
        {
            try
            {
                // File.Copy with overwrite fails on a read-only destination, so the ReadOnly flag
                // is cleared first. Failures are reported, not thrown, and the caller continues.
                if (System.IO.File.Exists(strDestPath))
                {
                    System.IO.FileAttributes attributes = System.IO.File.GetAttributes(strDestPath);
                    attributes &= ~System.IO.FileAttributes.ReadOnly;
                    System.IO.File.SetAttributes(strDestPath, attributes);
                }

                System.IO.File.Copy(strSourcePath, strDestPath, true);
            }
            catch (System.Exception ex)
            {
                SCAssert.Assert(false, "Failed to copy " + strSourcePath, ex);
            }
        }

        private IntPtr _hDLL;

        private void InitializeRevitModeler()
        {
            _hDLL = LoadLibrary("DscUtilFacet_ADESK.dll");

            // The factory is registered once per process; a ModelerType below 0 means it is not
            // registered yet. The active modeler type is set on every call.
            if (RevitModeler.ModelerType < 0)
            {
                RevitModeler.ModelerType =
                    Utilities.RegisterExternalModelerFactory(new RevitModelerFactory());
            }

            Utilities.SetModelerType((int)ModelerType.RevitExt);
        }

        /// <summary>
        /// Loads the database from a dwg file (opens it if it exists)
        /// </summary>
        /// <param name="att"></param>
        /// <param name="strFullFilePath"></param>
        /// <param name="strExtModelId"></param>
        internal string LoadDwg(SteelAttDocument att,
            string strFullFilePath,
            string strExtModelId)
        {
            // Returns an empty string when opening fails, when no current document exists, or when
            // anything throws.
            string modelId = "";
            bool noDwgPath = false;

            // A missing file means a new, empty database is created. The short-circuit in the
            // condition below then skips Open.
            if (!System.IO.File.Exists(strFullFilePath))
            {
                noDwgPath = true;
            }

            try
            {
                // create a new dwg file or open existing

                Autodesk.AdvanceSteel.CADLink.Database.Database dbActive =
                   Autodesk.AdvanceSteel.CADLink.Database.Database.CreateDatabase(noDwgPath, true);

                if (noDwgPath || (!noDwgPath && dbActive.Open(strFullFilePath)))
                {
                    // show it up !
                    Enabler.SetCurrentDatabase(dbActive);

                    // get the current document
                    Document doc = DocumentManager.GetCurrentDocument();

                    // With no current document, the database has been made current but no handlers
                    // are attached and no id is returned.
                    if (null != doc)
                    {
                        att.ASDoc = doc;

                        doc.CurrentCADDatabase = dbActive;

                        att.Db = doc.CurrentDatabase;

                        // Subscribe to object appended, erased or modified reactors
                        att.Db.ObjectAppended += OpDb_ObjectAppended;
                        att.Db.ObjectModified += OpDb_ObjectModified;
                        att.Db.ObjectErased += OpDb_ObjectErased;
                        att.Db.ObjectsTransferred += Db_ObjectsTransferred;

                        // Event callback when AS Construction fails
                        UserAutoConstructionObject.UpdateFailed += UserAutoConstructionObject_Failed;
                        // These are static events, not tied to this database. CloseDwg removes
                        // these three subscriptions.
                        UserAutoConstructionObject.QueryFailed += UserAutoConstructionObject_QueryFailed;

                        // Event callback when AS Construction is starting an update of the AS model
                        UserAutoConstructionObject.BeginUpdate += UserAutoConstructionObject_BeginUpdate;

                        // update the model reference with the document unit
                        bool isGet;
                        using (DocumentAccess dAccessr = new DocumentAccess(doc, false))
                        {
                            Autodesk.AdvanceSteel.Modelling.ProjectData projectData = Autodesk.AdvanceSteel.Modelling.ProjectDataManager.GetProjectData();
                            modelId = projectData.GetProjectId();
                            bool isChanged = false;
                            // Model id rules: a blank external id always gets a new GUID, even
                            // when the project already has an id. Otherwise the external id wins.
                            // Example: project "A" with external "B" gives "B"; project "A" with a
                            // blank external id gives a fresh GUID.
                            if (string.IsNullOrWhiteSpace(modelId) || string.IsNullOrWhiteSpace(strExtModelId))
                            {
                                if (string.IsNullOrWhiteSpace(strExtModelId))
                                {
                                    modelId = Guid.NewGuid().ToString();
                                }
                                else
                                {
                                    modelId = strExtModelId;
                                }
                                isChanged = true;
                            }
                            else if (modelId != strExtModelId)
                            {
                                modelId = strExtModelId;
                                isChanged = true;
                            }

                            // EnhFeat 88303747 - SDI to external relationship
                            // This enables renaming of SDI documents
                            isChanged = true;
                            // EnhFeat 88303747 - SDI to external relationship

                            if (isChanged)
                            {
                                // isChanged is forced to true above, so the project id is written
                                // on every load, not only when it differs.
                                projectData.SetProjectId(modelId);
                            }
                            dAccessr.Commit();
                        }

                        // activate undo / redo for the database
                        isGet = Enabler.EnableUndo(dbActive);
                        SCAssert.Assert(isGet, "Failed to activate undo / redo for: " + strFullFilePath);

                        // Runs only in the primary process. The returned TemporaryFile is disposed
                        // at once by the using block.
                        if (Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().IsPrimaryProcess())
                        {
                            // Save a copy of the dwg to a temporary file, which is removed again right away
                            using (SafeSaveDwg(att))
                            {
                            }
                        }
                    }
                }
                else
                {
                    SCAssert.Assert(false, "Error opening dwg: " + strFullFilePath);
                }

            }
            catch(Exception e)
            {
                SCAssert.Assert(false, e);
            }

            return modelId;
        }

        /// <summary>
        /// Handles objects being transferred (old object replaced by a new one)
        /// </summary>
        private void Db_ObjectsTransferred(object source, ObjectsTransferredEventArgs args)
        {
            // The heartbeat comes before any filtering, so every callback counts as activity, even
            // for databases without attachments.
            SteelHeart.Instance.ImAlive();

            Autodesk.AdvanceSteel.CADLink.Database.Database dbModified = args.Db; // db : AS->AS
            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(dbModified);
            if (att != null)
            {
                Autodesk.AdvanceSteel.CADAccess.FilerObject objOld = args.ObjOld;
                Autodesk.AdvanceSteel.CADAccess.FilerObject objNew = args.ObjNew;

                // Only the old object is filtered. The new object's handle and unique id are
                // passed on unchecked, and transfers for models without a change set are dropped.
                if (IsAnyRelevantObject(objOld))
                {
                    string extModelId = att.ExtModelId;
                    // Goes through Instance, which returns at once because initialization has
                    // already run.
                    SteelModelChanges changes = Instance.Changes.GetChanges(extModelId);
                    if (changes != null)
                    {
                        changes.ItemTransferred(objOld.Handle, objNew.Handle, objNew.GetUniqueId());
                    }
                }
            }
        }

        /// <summary>
        /// Saves a copy of the dwg into a temporary file
        /// </summary>
        /// <param name="att"></param>
        internal static TemporaryFile SafeSaveDwg (SteelAttDocument att)
        {
            // Returns a TemporaryFile with an empty path when att, its document or its database is
            // missing, so callers can always dispose the result.
            TemporaryFile cln = new TemporaryFile("");

            if(att != null && null != att.ASDoc && att.Db != null)
            {
                // name the temporary
                string fullPath = System.IO.Path.GetTempPath();
                fullPath = System.IO.Path.Combine(fullPath, Guid.NewGuid().ToString() + ".dwg");

                using (Document doc = DocumentManager.GetCurrentDocument())
                {
                    OpenDatabase oldDB = null;
                    if (doc != null)
                        oldDB = doc.CurrentDatabase;

                    // replace the current thread's doc and db
                    DocumentManager.SetCurrentDocument(att.ASDoc);
                    // Wblock below copies HostApplicationServices.WorkingDatabase, so the document
                    // and database of att must be made current first.
                    att.ASDoc.CurrentDatabase = att.Db;

                    AutoCAD.DatabaseServices.Database oldWorkingDB = AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                    using (AutoCAD.DatabaseServices.Database dbCopy = oldWorkingDB.Wblock())
                    {
                        AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase = dbCopy;

                        dbCopy.SaveAs(fullPath, AutoCAD.DatabaseServices.DwgVersion.AC1032);

                        var tempFile = new TemporaryFile(fullPath);

                        // Set only after SaveAs returns. If SaveAs throws, the exception leaves
                        // the method and no file is handed back.
                        cln = tempFile;

                        // Expected to be the database made for the copy. It is closed and
                        // destroyed here, and a null result is only reported.
                        var curDoc = DocumentManager.GetCurrentDatabase();

                        if (curDoc != null)
                        {
                            curDoc.CloseInput(true);
                            DocumentManager.DestroyDatabase(curDoc);
                        }
                        else
                        {
                            SCAssert.Assert(false, "temp copy database assumption fail");
                        }
                       
                        // The previous document is restored even when it was null. Its database is
                        // restored only when the document exists.
                        DocumentManager.SetCurrentDocument(doc);

                        // restore the old current document and database
                        if (doc != null)
                            doc.CurrentDatabase = oldDB;
                    }
                }
            }
            return cln;
        }

        /// <summary>
        /// Closes the dwg
        /// </summary>
        /// <param name="att"></param>
        internal void CloseDwg(SteelAttDocument att)
        {
            // Cleanup event handlers
            UserAutoConstructionObject.UpdateFailed -= UserAutoConstructionObject_Failed;
            // The static handlers are removed first, whether or not att.Db is set.
            UserAutoConstructionObject.QueryFailed -= UserAutoConstructionObject_QueryFailed;
            UserAutoConstructionObject.BeginUpdate -= UserAutoConstructionObject_BeginUpdate;

            // Cleanup database
            if (null != att.Db)
            {
                // Taken before att.Db.Dispose because it is reached through att.Db. The CAD
                // database is then closed, destroyed and released, the same order Dispose uses for
                // DefaultDb.
                Autodesk.AdvanceSteel.CADLink.Database.Database dbCAD = att.Db.CADDatabase;
                att.Db.Dispose();

                dbCAD.CloseInput(true);

                Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.DestroyDatabase(dbCAD);
                dbCAD.ReleaseDatabase();
                // ASDoc is cleared only together with Db. When Db is already null, the document
                // reference stays.
                att.Db = null;
                att.ASDoc = null;
            }

            // Cleanup template connection databases
            foreach (Guid id in att.CustomConnectionTemplateUids.ToList())
            {
                // disposes all resources associated with the given entity guid ..
                CustomConnectionUtils.cleanupDbAndFile(att, id);
            }
            // Each cleanupDbAndFile call must remove its id from the set. The loop walks a ToList
            // copy so that removal does not disturb the enumeration, and this assertion checks
            // that the set ends empty.
            SCAssert.Assert(att.CustomConnectionTemplateUids.Count == 0,
                "There are custom connection template databases not closed!\nPossible memory leak.");
        }

        /// <summary>
        /// Handles AS model user objects changes
        /// </summary>
        private void OpDb_ObjectErased(object source, DatabaseEventArgs args)
        {
            SteelHeart.Instance.ImAlive();

            Autodesk.AdvanceSteel.CADLink.Database.Database dbModified = args.Db; // db : AS->AS
            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(dbModified);
            if (att != null)
            {
                Autodesk.AdvanceSteel.CADAccess.FilerObject foErased = args.Obj;

                // Uses the complete filter, so dependency types such as sketches and connection
                // names are tracked too, not only user-relevant parts.
                if (IsAnyRelevantObject(foErased))
                {
                    Guid kGuid = foErased.GetUniqueId();

                    // assuming Guid is initialized
                    if(Guid.Empty != kGuid)
                    {
                        // Objects without a unique id (Guid.Empty) are not recorded. The modified
                        // and appended handlers follow the same rule.
                        _extChanges.AddErasedItem(this, att.ExtModelId, foErased.Handle, kGuid);
                    }
                }
            }
        }

        /// <summary>
        /// Handles AS model user objects changes
        /// </summary>
        private void OpDb_ObjectModified(object source, DatabaseEventArgs args)
        {
            SteelHeart.Instance.ImAlive();

            Autodesk.AdvanceSteel.CADLink.Database.Database dbModified = args.Db; // db : AS->AS
            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(dbModified);
            if (att != null)
            {
                Autodesk.AdvanceSteel.CADAccess.FilerObject foModified = args.Obj;

                if (IsAnyRelevantObject(foModified))
                {
                    Guid kGuid = foModified.GetUniqueId();

                    // assuming Guid is initialized
                    if (Guid.Empty != kGuid)
                    {
                        _extChanges.AddChangedItem(this, att.ExtModelId, foModified.Handle, kGuid);
                    }
                }
            }
        }

        /// <summary>
        /// Handles AS model user objects changes
        /// </summary>
        private void OpDb_ObjectAppended(object source, DatabaseEventArgs args)
        {
            SteelHeart.Instance.ImAlive();

            Autodesk.AdvanceSteel.CADLink.Database.Database dbModified = args.Db; // db : AS->AS
            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(dbModified);
            if (att != null)
            {
                Autodesk.AdvanceSteel.CADAccess.FilerObject foAppended = args.Obj;

                if (IsAnyRelevantObject(foAppended))
                {
                    Guid kGuid = foAppended.GetUniqueId();

                    // assuming Guid is initialized
                    if (Guid.Empty != kGuid)
                    {
                        _extChanges.AddNewItem(this, att.ExtModelId, foAppended.Handle, kGuid);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the warnings of the connection's main element before the engine updates it, so a
        /// failure warning posted by UserAutoConstructionObject_Failed is removed on the next
        /// update.
        /// </summary>
        private void UserAutoConstructionObject_BeginUpdate(OpenDatabase db, ObjectId id)
        {
            SteelHeart.Instance.ImAlive();

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(db.CADDatabase);
            if (att != null)
            {
                // Make sure we get the Main model ext id ...
                Guid subElementId = att.RevitLink.GetExtUniqueId(id.Handle);
                Guid extIdMainModel = att.SubelementsInfo.GetMainElement(subElementId);
                // A subelement with no main element is treated as the main element itself.
                if(Guid.Empty == extIdMainModel)
                {
                    extIdMainModel = subElementId;
                }

                // Only the primary process resolves a Revit ElementId. It clears and flushes by
                // that id, and falls back to the GUID when no element exists. Secondary processes
                // always use the GUID.
                if (Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().IsPrimaryProcess())
                {
                    ElementId idRvt = att.RevitLink.GetRevitId(extIdMainModel);
                    if (ElementId.InvalidElementId != idRvt)
                    {
                        RvtExtWarnings.ClearWarnings(att.RvtDoc, idRvt);
                        RvtExtWarnings.FlushWarnings(att.RvtDoc, idRvt);
                    }
                    else
                    {
                        RvtExtWarnings.ClearWarnings(att.RvtDoc, extIdMainModel);
                    }
                }
                else
                {
                    RvtExtWarnings.ClearWarnings(att.RvtDoc, extIdMainModel);
                }
            }
        }

        /// <summary>
        /// Posts ConnectionFailedWarning on the main element, resolved the same way as in
        /// BeginUpdate.
        /// </summary>
        private void UserAutoConstructionObject_Failed(
            OpenDatabase db, ObjectId id)
        {
            SteelHeart.Instance.ImAlive();

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(db.CADDatabase);
            if (att != null)
            {
                // Make sure we get the Main model ext id ...
                Guid subElementId = att.RevitLink.GetExtUniqueId(id.Handle);
                Guid extIdMainModel = att.SubelementsInfo.GetMainElement(subElementId);
                if (Guid.Empty == extIdMainModel)
                {
                    extIdMainModel = subElementId;
                }

                if (Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().IsPrimaryProcess())
                {
                    ElementId idRvt = att.RevitLink.GetRevitId(extIdMainModel);
                    if (ElementId.InvalidElementId != idRvt)
                    {
                        RvtExtWarnings.PostWarning(att.RvtDoc, idRvt,
                            RvtExtWarnings.ConnectionFailedWarning);
                    }
                    else
                    {
                        RvtExtWarnings.PostWarning(att.RvtDoc, extIdMainModel,
                            RvtExtWarnings.ConnectionFailedWarning);
                    }
                }
                else
                {
                    RvtExtWarnings.PostWarning(att.RvtDoc, extIdMainModel,
                        RvtExtWarnings.ConnectionFailedWarning);
                }
            }
        }

        private void UserAutoConstructionObject_QueryFailed(
            OpenDatabase db, ObjectId id)
        {
            SteelHeart.Instance.ImAlive();

            // Query failures are reported exactly like update failures.
            UserAutoConstructionObject_Failed(db, id);
        }

        /// <summary>
        /// Returns true if the object is relevant to us (ie. no temp, no printscale, ...)
        /// </summary>
        /// <param name="fo"></param>
        /// <returns></returns>
        public static bool IsUserRelevantObject(FilerObject fo)
        {
            // A null object is never relevant. Filter returns nonzero for accepted types.
            bool res = (null != fo) &&
                (GetFilterForRvtUserRelevantObjects().Filter(fo.Type()) != 0);

            return res;
        }

        /// <summary>
        /// Returns true if the object's type is accepted by the complete filter
        /// </summary>
        /// <param name="fo"></param>
        /// <returns></returns>
        public static bool IsAnyRelevantObject(FilerObject fo)
        {
            bool res = (null != fo) &&
                (GetFilterForAllRelevantObjectsInAllCases().Filter(fo.Type()) != 0);

            return res;
        }

        /// <summary>
        /// Returns the base class type filter for user relevant objects
        /// </summary>
        /// <returns></returns>
        private static ClassTypeFilter GetBaseFilterForUserRelevantObjects()
        {
            // Both cached filters start from this list: three accepted part classes, with helper,
            // display and layout classes rejected.
            ClassTypeFilter ctf = new ClassTypeFilter();
            // user relevant types and base classes:

            // ClassArchComp = 3,
            ctf.AppendAcceptedBaseClass(FilerObject.eObjectType.kClassArchComp);

            // ClassPart = 19, (DB: not to be confused with ClassMemberPart = 31!)
            ctf.AppendAcceptedBaseClass(FilerObject.eObjectType.kClassPart);

            // ClassJointPart = 199,
            ctf.AppendAcceptedBaseClass(FilerObject.eObjectType.kClassJointPart);

            // ignore other classes (by base-type/class):
            // ClassGraphicsBase = 255,
            ctf.AppendRejectedBaseClass(FilerObject.eObjectType.kClassGraphicsBase);

            // ClassAcDbSortentsTable = 225,
            ctf.AppendRejectedBaseClass(FilerObject.eObjectType.kClassAcDbSortentsTable);

            // ClassAsDwgModel = 90,
            ctf.AppendRejectedBaseClass(FilerObject.eObjectType.kClassAsDwgModel);

            // ClassAnalyticalWithAttachments = 220,
            ctf.AppendRejectedBaseClass(FilerObject.eObjectType.kClassAnalyticalWithAttachments);

            // ClassAnalyticalLine = 223,
            ctf.AppendRejectedBaseClass(FilerObject.eObjectType.kClassAnalyticalLine);

            // ClassCameraDefinition = 337,
            ctf.AppendRejectedBaseClass(FilerObject.eObjectType.kClassCameraDefinition);

            // ClassBitmapCache = 315,
            ctf.AppendRejectedBaseClass(FilerObject.eObjectType.kClassBitmapCache);

            // ClassPrintxyzDisplayVariable = 1050,
            ctf.AppendRejectedBaseClass(FilerObject.eObjectType.kClassPrintxyzDisplayVariable);
            // ClassPrintxypoDisplayVariable = 1051,
            ctf.AppendRejectedBaseClass(FilerObject.eObjectType.kClassPrintxypoDisplayVariable);
            // ClassDisplayprintDisplayVariable = 1054,
            ctf.AppendRejectedBaseClass(FilerObject.eObjectType.kClassDisplayprintDisplayVariable);
            // ClassPrintprintDisplayVariable = 1053,
            ctf.AppendRejectedBaseClass(FilerObject.eObjectType.kClassPrintprintDisplayVariable);

            // ClassLayout = 218,
            ctf.AppendRejectedBaseClass(FilerObject.eObjectType.kClassLayout);
            // ClassViewport = 336,
            ctf.AppendRejectedBaseClass(FilerObject.eObjectType.kClassViewport);
            // ClassAcDbVisualStyle = 221,
            ctf.AppendRejectedBaseClass(FilerObject.eObjectType.kClassAcDbVisualStyle);

            // ClassRasterImage = 335
            ctf.AppendRejectedBaseClass(FilerObject.eObjectType.kClassRasterImage);

            return ctf;
        }

        /// <summary>
        /// Returns the class type filter for the "user relevant" types in Revit
        /// </summary>
        /// <returns></returns>
        private static ClassTypeFilter _sFilter = null;
        /// <summary>
        /// Built once and cached in a static field. The same instance is returned to every caller,
        /// so a caller that changes it changes every later check. ComputingFilter and ConName are
        /// rejected here but accepted in the complete filter.
        /// </summary>
        public static ClassTypeFilter GetFilterForRvtUserRelevantObjects()
        {
            if (null == _sFilter)
            {
                _sFilter = GetBaseFilterForUserRelevantObjects();

                // ClassComputingFilter = 15,
                _sFilter.AppendRejectedBaseClass(FilerObject.eObjectType.kClassComputingFilter);

                // ClassRevitSketch = 376,
                _sFilter.AppendRejectedBaseClass(FilerObject.eObjectType.kClassRevitSketch);

                // ClassConName = 1205,
                _sFilter.AppendRejectedBaseClass(FilerObject.eObjectType.kClassConName);
            }

            return _sFilter;
        }

        /// <summary>
        /// Add types to the filter for types with "dependency".
        /// </summary>
        /// <param name="filter"></param>
        public static void EnhanceFilterForAdditionalWorksharingDependencies(ClassTypeFilter filter)
        {
            // A null filter is left untouched. Only accepted base classes are added; nothing is
            // rejected.
            if (null != filter)
            {
                // ClassEntity = 7,
                filter.AppendAcceptedBaseClass(FilerObject.eObjectType.kClassEntity);

                // ClassComputingFilter = 15,
                filter.AppendAcceptedBaseClass(FilerObject.eObjectType.kClassComputingFilter);

                // ClassSketch = 17,
                filter.AppendAcceptedBaseClass(FilerObject.eObjectType.kClassSketch);

                // ClassPlaneSketch = 14,
                filter.AppendAcceptedBaseClass(FilerObject.eObjectType.kClassPlaneSketch);

                // ClassMarkPart = 313
                filter.AppendAcceptedBaseClass(FilerObject.eObjectType.kClassMarkPart);

                // ClassConName = 1205,
                filter.AppendAcceptedBaseClass(FilerObject.eObjectType.kClassConName);
            }
        }

        /// <summary>
        /// Returns the class type filter containing the additional dependency objects
        /// </summary>
        public static ClassTypeFilter GetFilterForAdditionalWorksharingDependencies()
        {
            // Holds only the dependency types, without the accepted and rejected lists of the base
            // filter.
            if (null == _sFilterAdditional)
            {
                _sFilterAdditional = new ClassTypeFilter();
                EnhanceFilterForAdditionalWorksharingDependencies(_sFilterAdditional);
            }

            return _sFilterAdditional;
        }

        private static ClassTypeFilter _sFilterAdditional = null;

        /// <summary>
        /// Returns the class type filter for the "user relevant" types and their dependencies
        /// </summary>
        /// <returns></returns>
        private static ClassTypeFilter _sFilterComplete = null;
        public static ClassTypeFilter GetFilterForAllRelevantObjectsInAllCases()
        {
            if (null == _sFilterComplete)
            {
                // Starts from a fresh base filter, not _sFilter, so the rejections added for the
                // Revit user filter do not apply here.
                _sFilterComplete = GetBaseFilterForUserRelevantObjects();
                EnhanceFilterForAdditionalWorksharingDependencies(_sFilterComplete);
            }
            return _sFilterComplete;
        }

        #region IDisposable Support
        /// <summary>
        /// Releases the mutex and the default database
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Guarded by _disposedValue, so repeat calls from Dispose and the finalizer do
            // nothing.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    if (_prepareDatabasesMutex != null)
                    {
                        _prepareDatabasesMutex.Dispose();
                        _prepareDatabasesMutex = null;
                    }
                    if(null != DefaultDb)
                    {
                        DefaultDb.CloseInput(true);
                        DocumentManager.DestroyDatabase(DefaultDb);
                        DefaultDb.ReleaseDatabase();
                        DefaultDb = null;
                    }
                }

                // Runs on both the Dispose and finalizer paths whenever startup began, even if it
                // failed.
                if (_bInitialized)
                {
                    ExtRevitDwgHost.StopExtRealDWG();
                }
            }
            _disposedValue = true;
        }
        
        /// <summary>
        /// The finalizer skips the mutex and database cleanup and only stops the host when
        /// initialized.
        /// </summary>
        ~SteelDwgServices()
        {
            Dispose(false);
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Flags back to indicate if we've been dispose
        /// </summary>
        private bool _disposedValue = false; 

        /// <summary>
        /// unmanaged list of transient to persistent changes
        /// </summary>
        private ChangesFromExt _extChanges = new ChangesFromExt();

    }
}
