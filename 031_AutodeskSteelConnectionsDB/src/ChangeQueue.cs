/*
 * Builds the catalogue of steel connection types offered in a palette from palette XML files in a
 * machine-wide data folder and two third-party settings folders. ThirdPartyConnectionsPathLoader
 * scans the third-party folders and collects each file's SteelConnectionsPath into a shared static
 * set. It registers each of those paths with the assembly locator and appends it to the JointPath
 * setting. ConnectionTypesContainer is a singleton whose constructor reads the palette data once
 * and merges every category's items into a dictionary keyed by lowercased command. It marks items
 * that appear in the NSAModule joint table and records the resource DLL names used later to pull
 * embedded images. Third-party folders are searched for those DLLs only through the shared set, so
 * UpdateJointPathFromUserData has to fill it before image lookups can reach them.
 */
using Autodesk.AdvanceSteel;
using Autodesk.AdvanceSteel.ASSettings;
using Autodesk.AdvanceSteel.DotNetRoots.DatabaseAccess;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Revit.DB;
using Autodesk.SteelConnectionsDB.Utils;
using Autodesk.SteelConnectionsDB.Worksharing;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// Static helper whose state lives in static fields, so its effects, including the redirected
    /// directory and the filled path set, last for the whole process.
    /// </summary>
    internal class ThirdPartyConnectionsPathLoader
    {
        ///<summary>The directory of the ThirdPartySettings folder</summary>
        public static string ThirdPartySettingsDirectory = ASSettingsHandler.Instance.GetValue(ASSettingsUtils.ASSettingsPath_MachineEnvironment, "SteelConnectionsDataPath", "").ToString() + @"\ThirdPartySettings";

        ///<summary>The directory of the AppData\SteelConnections\ThirdPartySettings folder</summary>
        public static string AppDataThirdPartySettingsDirectory = System.IO.Path.Combine(ApplicationUtilities.App.CurrentUsersDataFolderPath, @"SteelConnections\ThirdPartySettings");

        ///<summary>Hashset of the Steel Connections Resource paths of user's custom steel connections</summary>
        public static HashSet<string> UserJointsCustomPaths = new HashSet<string>();

        /// <summary>
        /// Reads the ThirdPartySettings folder, gets the user's custom connections XMLs, gets their Resource path and adds it to the Joint search path in settings
        /// </summary>
        public static void UpdateJointPathFromUserData()
        {
            // Any exception outside the per-file loop is reported through SCAssert and the method
            // simply returns. In that case the set may already be partly filled while the
            // JointPath setting is left unchanged.
            try
            {
                List<string> userXmlsList = new List<string>();
                
                // ONLY FOR DEBUG - read Third Party XMLs from current directory
                if (ApplicationUtilities.IsDebugModeEnabled("SteelConnectionsEnableThirdPartyUserConnectionsFromCurrDirectory"))
                {
                    // Overwrites the static field itself, so ReadSteelConnectionsData_User later
                    // reads from the working directory as well; the directory is also added as a
                    // search path directly.
                    ThirdPartySettingsDirectory = System.Environment.CurrentDirectory;
                    UserJointsCustomPaths.Add(ThirdPartySettingsDirectory);
                }
        
                // xml's in Steel Connections\Data\ThirdPartySettings
                if (Directory.Exists(ThirdPartySettingsDirectory))
                    userXmlsList.AddRange(Directory.GetFiles(ThirdPartySettingsDirectory, "*.xml", SearchOption.AllDirectories).ToList());

                // xml's in APPDATA\SteelConnections\ThirdPartySettings
                if (Directory.Exists(AppDataThirdPartySettingsDirectory))
                    userXmlsList.AddRange(Directory.GetFiles(AppDataThirdPartySettingsDirectory, "*.xml", SearchOption.AllDirectories).ToList());

                // Each XML is deserialized inside its own try block, so a malformed file only
                // raises an assert and the remaining files are still read.
                foreach (var userXmlPath in userXmlsList)
                {
                    try
                    {
                        var resourceData = HelperMethods.Deserialize<PaletteData>(userXmlPath);
                        // Files whose SteelConnectionsPath is empty add nothing, and a path named
                        // by several files is kept once because the target is a HashSet.
                        if (resourceData != null && resourceData.SteelConnectionsPath != string.Empty)
                            UserJointsCustomPaths.Add(resourceData.SteelConnectionsPath);
                    }
                    catch (Exception ex)
                    {
                        SCAssert.Assert(false, ex);
                    }
                }

                // Appends every collected path after the current setting. For example, JointPath
                // "C:\A" with set {D:\X, E:\Y} becomes "C:\A;D:\X;E:\Y", and an empty setting
                // yields ";D:\X;E:\Y". The set is never cleared here, so calling the method again
                // appends all earlier paths a second time.
                if (UserJointsCustomPaths.Count > 0)
                {
                    string jointPaths = ASSettingsHandler.Instance.GetValue(ASSettingsUtils.ASSettingsPath_MachineEnvironment, "JointPath", "").ToString();

                    foreach (var path in UserJointsCustomPaths)
                    {
                        // Registering the path with the assembly locator lets assemblies in the
                        // custom folder be resolved, in addition to listing the folder in the
                        // JointPath setting.
                        ASAssemblyLocator.AddSearchPaths(path);
                        jointPaths += ";" + path;
                    }

                    ASSettingsHandler.Instance.SetValue(ASSettingsUtils.ASSettingsPath_MachineEnvironment, "JointPath", jointPaths);
                }
            }
            catch (Exception ex)
            {
                SCAssert.Assert(false, ex);
            }
        }
    }

    /// <summary>
    /// Singleton holding the merged palette items plus a cache of loaded resource assemblies; all
    /// data is loaded in the constructor and never reloaded.
    /// </summary>
    internal class ConnectionTypesContainer
    {
        /// <summary>
        /// Keyed by the item's Command lowercased, so lookups and duplicate checks ignore case.
        /// </summary>
        Dictionary<string, PaletteItem> _paletteItems;
        /// <summary>
        /// Cache of resource assemblies keyed by the DLL name exactly as written in the palette
        /// data, so each DLL is loaded from disk once.
        /// </summary>
        Dictionary<string, System.Reflection.Assembly> _resourceAssemblies;
        /// <summary>
        /// Comma-joined list of the ResourceDll names from every loaded palette file, in load
        /// order.
        /// </summary>
        string _resourceDLL;
        string _previewResourceDll;
        /// <summary>
        /// First folder searched for resource DLLs, read from the BinPath machine setting.
        /// </summary>
        string _binPath;
        string _currentAssemblyDirectory;
        /// <summary>
        /// Created by the static initializer, so palette loading runs once per process; because
        /// InitConnectionTypes swallows its failures, the instance can end up with no items.
        /// </summary>
        private static readonly ConnectionTypesContainer _instance = new ConnectionTypesContainer();
        private const string _XMLFileName = "SteelConnectionsData.xml";

        protected ConnectionTypesContainer()
        {
            _paletteItems = new Dictionary<string, PaletteItem>();
            _resourceAssemblies = new Dictionary<string, System.Reflection.Assembly>();
            _resourceDLL = string.Empty;
            _previewResourceDll = string.Empty;
            _binPath = ASSettingsHandler.Instance.GetValue(ASSettingsUtils.ASSettingsPath_MachineEnvironment, "BinPath", "").ToString();
            _currentAssemblyDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            InitConnectionTypes();
        }

        internal static ConnectionTypesContainer Instance
        {
            get { return _instance; }
        }

        internal string ResourceDLL
        {
            get
            {
                return _resourceDLL;
            }
        }

        internal string PreviewResourceDll
        {
            get
            {
                return _previewResourceDll;
            }
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so callers that change it change the
        /// catalogue for everyone.
        /// </summary>
        internal Dictionary<string, PaletteItem> StructuralConnectionTypes
        {
            get
            {
                return _paletteItems;
            }
        }

        /// <summary>
        /// Returns null unless exactly one item has the GUID; with two items sharing a TypeId the
        /// result is null, the same as with none.
        /// </summary>
        internal PaletteItem GetConnectionByType(Guid connTypeGuid)
        {
            var connectionsWithType = _paletteItems.Where(item => item.Value.TypeId == connTypeGuid).Select(item => item.Value);
            if (connectionsWithType.Count() != 1)
                return null;

            return connectionsWithType.ElementAt(0);
        }

        /// <summary>
        /// The name is lowercased before lookup, so "ShearPlate" and "shearplate" find the same
        /// item; a null name throws from ToLower.
        /// </summary>
        internal PaletteItem GetStructuralConnectionData(string connectionRunName)
        {
            PaletteItem connectionData = null;
            _paletteItems.TryGetValue(connectionRunName.ToLower(), out connectionData);
            return connectionData;
        }

        internal System.Windows.Media.Imaging.BitmapImage GetImage(PaletteItem item)
        {
            // Only the first image is used and it is decoded at 25 pixels high; an empty Images
            // collection throws an index exception here.
            return GetImage(item.Images[0], _resourceDLL, 25);
        }

        internal System.Windows.Media.Imaging.BitmapImage GetPreviewImage(PaletteItem item)
        {
            return GetImage(item.PreviewImages[0], _previewResourceDll, 200);
        }

        /// <summary>
        /// Tries each resource DLL in the list in order and returns the first bitmap found, or null
        /// when none of them holds the image.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage GetImage(string image, string resourceDllName, int maxHeight)
        {
            System.Windows.Media.Imaging.BitmapImage bitmapImage = null;
            // The name list is split on commas and spaces with empty entries dropped, so
            // "A.dll,B.dll" yields "A.dll" then "B.dll".
            var resourceDlls = resourceDllName.Split(new[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var resourceDll in resourceDlls)
            {
                try
                {
                    if (!string.IsNullOrEmpty(resourceDll))
                    {
                        System.Reflection.Assembly asm = GetResourceAssembly(resourceDll);

                        // load resource dll, search in custom folder

                        if (null != asm)
                        {
                            string scopeName = asm.ManifestModule.ScopeName;
                            // The resource name is the module name without its last four
                            // characters plus the image name. For "Foo.dll" and "plate.png" it
                            // tries "Foo.plate.png", then "Foo.Resources.plate.png".
                            string resourceFilePath = $"{scopeName.Substring(0, scopeName.Length - 4)}.{image}";
                            var stream = asm.GetManifestResourceStream(resourceFilePath);
                            if (stream == null)
                            {
                                resourceFilePath = $"{scopeName.Substring(0, scopeName.Length - 4)}.Resources.{image}";
                                stream = asm.GetManifestResourceStream(resourceFilePath);
                            }

                            if (stream != null)
                            {
                                bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                                bitmapImage.BeginInit();
                                bitmapImage.StreamSource = stream;
                                // Only the decode height is set, so WPF scales the width to keep
                                // the aspect ratio.
                                bitmapImage.DecodePixelHeight = maxHeight;
                                bitmapImage.EndInit();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure with one DLL is asserted and the loop moves on to the next DLL
                    // name.
                    SCAssert.Assert(false, ex);
                }

                if (bitmapImage != null)
                    break;
            }

            return bitmapImage;
        }

        /// <summary>
        /// Search order is the cache, then the BinPath folder, then this assembly's folder, then
        /// each shared custom path in set order.
        /// </summary>
        private System.Reflection.Assembly GetResourceAssembly(string resourceDllName)
        {
            System.Reflection.Assembly asm = null;

            try
            {
                // A cache hit returns at once; disk is searched only for names not yet cached.
                if (!string.IsNullOrEmpty(resourceDllName) && !_resourceAssemblies.TryGetValue(resourceDllName, out asm))
                {
                    string dllCompletePath = Path.Combine(_binPath, resourceDllName);
                    if (File.Exists(dllCompletePath))
                    {
                        asm = System.Reflection.Assembly.LoadFile(dllCompletePath);
                    }
                    if (asm == null)
                    {
                        dllCompletePath = Path.Combine(_currentAssemblyDirectory, resourceDllName);
                        // The custom paths are searched only when the DLL is absent from this
                        // assembly's folder.
                        if (File.Exists(dllCompletePath))
                            asm = System.Reflection.Assembly.LoadFile(dllCompletePath);

                        else
                            foreach (var path in ThirdPartyConnectionsPathLoader.UserJointsCustomPaths)
                            {
                                // The first custom folder containing a loadable DLL of that name
                                // wins and the search stops.
                                dllCompletePath = Path.Combine(path, resourceDllName);
                                if (File.Exists(dllCompletePath))
                                {
                                    asm = System.Reflection.Assembly.LoadFile(dllCompletePath);
                                    if (asm != null)
                                        break;
                                }
                            }
                    }

                    // put it in cache
                    if (null != asm)
                        _resourceAssemblies.Add(resourceDllName, asm);
                }
            }
            catch (Exception)
            {
            }
            // Only successful loads are cached, so a missing DLL is searched for again on every
            // call; exceptions during loading are swallowed and leave the result null.
            return asm;
        }

        /// <summary>
        /// Gathers palette data, joins the resource DLL names and registers every item, all inside
        /// one try so any failure only asserts.
        /// </summary>
        private void InitConnectionTypes()
        {
            try
            {
                //Initalize the DWG Services (prior to giving the custom configuration a chance to resolve assemblies)
                SteelDwgServices dwgServices = SteelDwgServices.Instance;

                // Journal playback together with the debug flag lets a SteelConnectionsData.xml in
                // the working directory replace the standard data.
                bool isJournaling = ApplicationUtilities.App.IsJournalPlaying();
                List<PaletteData> paletteData = new List<PaletteData>();

                // used only in debug mode while a journal is running
                if (isJournaling && ApplicationUtilities.IsDebugModeEnabled("SteelConnectionsEnableCustomSteelConnectionsData"))
                {
                    string path = System.IO.Directory.GetCurrentDirectory();

                    string filePathDebug = System.IO.Path.Combine(path, ConnectionTypesContainer._XMLFileName);
                    if (File.Exists(filePathDebug))
                    {
                        PaletteData debugUserData = HelperMethods.Deserialize<PaletteData>(filePathDebug);
                        if (debugUserData != null)
                            paletteData.Add(debugUserData);
                    }
                }

                // Standard data is read unless a journal is playing and the debug file was loaded.
                // For example, a playing journal with no debug file still falls through to this
                // branch.
                if (paletteData.Any() == false || isJournaling == false)
                {
                    string path = ASSettingsHandler.Instance.GetValue(ASSettingsUtils.ASSettingsPath_MachineEnvironment, "SteelConnectionsDataPath", "").ToString();
                    string filePath = System.IO.Path.Combine(path, ConnectionTypesContainer._XMLFileName);

                    // Reads SteelConnectionsData.xml from the folder given by the
                    // SteelConnectionsDataPath setting; a null result just leaves the list without
                    // the main data.
                    var pd = HelperMethods.Deserialize<PaletteData>(filePath);

                    if (pd != null)
                        paletteData.Add(pd);

                    // User palette files come after the main data, so on a duplicate command the
                    // main item is the one kept.
                    paletteData.AddRange(ReadSteelConnectionsData_User());
                }               

                if (paletteData != null && paletteData.Any())
                {
                    List<string> resourceDlls = new List<string>();
                    List<string> previewResourceDlls = new List<string>();
                    List<PaletteCategory> conTypeCategories = new List<PaletteCategory>();

                    foreach (PaletteData pd in paletteData)
                    {
                        resourceDlls.Add(pd.ResourceDll);
                        previewResourceDlls.Add(pd.PreviewResourceDll);
                        conTypeCategories.AddRange(pd.Categories);
                    }

                    // One name is used as is, and several are joined with commas. For example,
                    // "A.dll" and "B.dll" become "A.dll,B.dll", which GetImage later splits again.
                    this._resourceDLL = (resourceDlls.Any()) ? (resourceDlls.Count() > 1) ? string.Join(",", resourceDlls) : resourceDlls[0] : string.Empty;
                    this._previewResourceDll = (previewResourceDlls.Any()) ? (previewResourceDlls.Count() > 1) ? string.Join(",", previewResourceDlls) : previewResourceDlls[0] : string.Empty;

                    // If the NSAModule table cannot be read, no items are registered at all and
                    // the dictionary stays empty.
                    DataTable connectionsMap = AstorJointsCalculation.Instance.ReadTable("NSAModule");
                    if (connectionsMap != null)
                    {
                        EnumerableRowCollection<DataRow> rows = connectionsMap.AsEnumerable();
                        foreach (PaletteCategory category in conTypeCategories)
                        {
                            foreach (PaletteItem ci in category.Items)
                            {
                                // An item has a code-check engine when some row's
                                // JointInternalName equals its Command, compared
                                // case-insensitively.
                                ci.HasCodeCheckEngine = rows.Any(x => x.Field<string>("JointInternalName").ToLowerInvariant().Equals(ci.Command.ToLowerInvariant()));

                                // Category name and image are copied onto each item. The first
                                // item with a given lowercased command is kept, and later
                                // duplicates are asserted and dropped.
                                ci.CategoryName = category.Name;
                                ci.CategoryImage = category.Image;

                                /// use command as identifier since guids can be unreliable
                                if (!_paletteItems.ContainsKey(ci.Command.ToLower()))
                                    _paletteItems.Add(ci.Command.ToLower(), ci);
                                else
                                    SCAssert.Assert(false, "Connection type already registered!");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SCAssert.Assert(false, ex);
            }
        }

        /// <summary>
        /// Returns a new set copied from the dictionary keys, so callers can change it without
        /// touching the catalogue.
        /// </summary>
        public HashSet<string> GetListOfCommands()
        {
            if (this._paletteItems != null)
                return new HashSet<string>(this._paletteItems.Keys);

            return null;
        }

        /// <summary>
        /// Reads the third-party settings folder first and the per-user AppData folder second,
        /// appending to one list.
        /// </summary>
        private List<PaletteData> ReadSteelConnectionsData_User()
        {
            List<PaletteData> userPalettesData = new List<PaletteData>();

            try
            {
                // Uses the current value of ThirdPartySettingsDirectory, which the debug branch in
                // UpdateJointPathFromUserData may have redirected to the working directory.
                ReadSteelConnectionsData_User(ThirdPartyConnectionsPathLoader.ThirdPartySettingsDirectory, ref userPalettesData);
                ReadSteelConnectionsData_User(ThirdPartyConnectionsPathLoader.AppDataThirdPartySettingsDirectory, ref userPalettesData);
                    
            }
            catch (Exception ex)
            {
                SCAssert.Assert(false, ex);
            }
            return userPalettesData;
        }

        /// <summary>
        /// Appends to the caller's list; a missing folder adds nothing, and a file that fails to
        /// deserialize is asserted and skipped.
        /// </summary>
        private void ReadSteelConnectionsData_User(string strPath, ref List<PaletteData>userPalettesData)
        {
            try
            {
                if (Directory.Exists(strPath))
                {
                    // Subfolders are searched too, so XML files nested at any depth are treated as
                    // palette data.
                    string[] usrXMLs = Directory.GetFiles(strPath, "*.xml", SearchOption.AllDirectories);
                    foreach (var usrXML in usrXMLs)
                    {
                        try
                        {
                            var pd = HelperMethods.Deserialize<PaletteData>(usrXML);
                            if (pd != null)
                                userPalettesData.Add(pd);
                        }
                        catch (Exception ex)
                        {
                            SCAssert.Assert(false, ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SCAssert.Assert(false, ex);
            }
            
        } 
    }
}
