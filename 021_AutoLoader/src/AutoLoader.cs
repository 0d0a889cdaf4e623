using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.ExchangeStore;
using System.Collections.Generic;

namespace AutoLoader {
  /// <summary>
  /// A struct holding a static list of the paths of newly found addins
  /// </summary>
  struct NewAddinPaths {
    public static List<string> s_instance = new List<string>();
  }
  /// <summary>
  /// A struct holding a static list of the paths of newly found packageContents
  /// </summary>
  struct NewPackageContentsPaths {
    public static List<string> s_instance = new List<string>();
  }

  /// <summary>
  /// An event handler used to load addins
  /// </summary>
  class FileWatcherEventHandler : IExternalEventHandler {
    private static FileWatcherEventHandler instance;
    private FileWatcherEventHandler() { }
    /// <summary>
    /// A method used to get an instance of this class
    /// </summary>
    public static FileWatcherEventHandler Instance {
      get {
        if(instance == null) {
          instance = new FileWatcherEventHandler();
        }
        return instance;
      }
    }
    /// <summary>
    /// Load all new addins and packageContents possible
    /// </summary>
    public void Execute(UIApplication app) {
      // Watcher callbacks add to this list from other threads while Execute runs on the Revit API
      // thread, so both sides take the same lock.
      lock(NewAddinPaths.s_instance) {
        foreach(string path in NewAddinPaths.s_instance) {
          // Each path has its own try, so one bad manifest does not stop the rest; its failure
          // goes to the session journal instead.
          try {
            app.LoadAddIn(path, true);
          } catch(System.Exception e) {
            app.Application.WriteJournalComment("Can't load addin: " + path + "\n" + e.Message, true);
          }
        }
        // The list is cleared under the lock, so each found path is tried once and failed paths
        // are not retried.
        NewAddinPaths.s_instance.Clear();
      }
      lock(NewPackageContentsPaths.s_instance) {
        foreach(string path in NewPackageContentsPaths.s_instance) {
          try {
            app.LoadPackageContents(path, true);
          } catch(System.Exception e) {
            app.Application.WriteJournalComment("Can't load package contents: " + path + "\n" + e.Message, true);
          }
        }
        NewPackageContentsPaths.s_instance.Clear();
      }
    }
    public string GetName() => "AddinAutoloaderEventHandler";
  }
  /// <summary>
  /// The main startup class for this plugin
  /// </summary>
  class AutoLoader : IExternalApplication {
    private FileSystemWatcher currUserWatcher;
    private FileSystemWatcher allUersWatcher;
    private ExternalEvent eEvent;
    public Result OnStartup(UIControlledApplication uiControlledApplication) {
      // The event is created before any watcher starts, so a callback never raises a null event.
      eEvent = ExternalEvent.Create(FileWatcherEventHandler.Instance);
      initWatcher(out currUserWatcher, uiControlledApplication.ControlledApplication.CurrentUserAddinsLocation);
      initWatcher(out allUersWatcher, uiControlledApplication.ControlledApplication.AllUsersAddinsLocation);
      initBundleWatcher();
      return Result.Succeeded;
    }
    public Result OnShutdown(UIControlledApplication uiControlledApplication) {
      // Watchers stop before the event is disposed, so no late callback raises a disposed event.
      allUersWatcher.EnableRaisingEvents = false;
      currUserWatcher.EnableRaisingEvents = false;
      foreach(var w in bundleWatchers) {
        w.EnableRaisingEvents = false;
      }
      eEvent?.Dispose();
      return Result.Succeeded;
    }
    /// <summary>
    /// Initialize a directory watcher
    /// </summary>
    private void initWatcher(out FileSystemWatcher watcher, string folderPath) {
      watcher = new FileSystemWatcher();
      watcher.Path = folderPath;
      // Only Created is handled, so existing manifests that change or are renamed in are not
      // reloaded.
      watcher.NotifyFilter = NotifyFilters.FileName;
      watcher.Filter = "*.addin";
      watcher.Created += OnNewAddinFound;
      watcher.EnableRaisingEvents = true;
    }
    /// <summary>
    /// Initialize bundle watcher
    /// </summary>
    private void initBundleWatcher() {
      checkDedicatedFolder(PackageContentsParser.GetDedicatedAllUserFolder(), PackageContentsParser.GetDedicatedAllUserParentFolder());
      checkDedicatedFolder(PackageContentsParser.GetDedicatedCurrUserFolder(), PackageContentsParser.GetDedicatedCurrUserParentFolder());
    }
    /// <summary>
    /// Check if there is a dedicated folder.
    /// If there is, just watch there.
    /// If there isn't, watch parent folder for new creations.
    /// </summary>
    private void checkDedicatedFolder(string bundleFolder, string bundleParentFolder) {
      try {
        // An existing folder is watched directly; otherwise the parent is watched until the folder
        // appears.
        if(Directory.Exists(bundleFolder)) {
          initBundleWatcher(bundleFolder);
        } else {
          initBundleParentFolderWatcher(bundleParentFolder);
        }
      } catch(System.Exception) {

      }
    }
    /// <summary>
    /// Initialize a packageContents specialized watcher
    /// </summary>
    private void initBundleWatcher(string path) {
      FileSystemWatcher watcher = new FileSystemWatcher();
      watcher.Path = path;
      watcher.NotifyFilter = NotifyFilters.FileName;
      watcher.Filter = "PackageContents.xml";
      watcher.Created += OnNewPackageContentsFound;
      // Each bundle keeps its PackageContents.xml inside its own subfolder, so subfolders must be
      // watched.
      watcher.IncludeSubdirectories = true;
      watcher.EnableRaisingEvents = true;
      bundleWatchers.Add(watcher);
    }
    /// <summary>
    /// Initialize watcher only for the ApplicationPlugins folder.
    /// In this way, we are capable of fetching packageContents even if
    /// ApplicationPlugins folder is absent when the autoloader is started
    /// </summary>
    private void initBundleParentFolderWatcher(string path) {
      FileSystemWatcher watcher = new FileSystemWatcher();
      watcher.Path = path;
      // This watcher sees only a directly created child folder with this exact name.
      watcher.NotifyFilter = NotifyFilters.DirectoryName;
      watcher.Filter = "ApplicationPlugins";
      watcher.Created += OnNewApplicationPluginsFolderFound;
      watcher.IncludeSubdirectories = false;
      watcher.EnableRaisingEvents = true;
      bundleWatchers.Add(watcher);
    }
    private void OnNewAddinFound(object source, FileSystemEventArgs e) {
      lock(NewAddinPaths.s_instance) {
        NewAddinPaths.s_instance.Add(e.FullPath);
        // Several finds can arrive before Execute runs, and one Execute loads every path queued so
        // far.
        eEvent.Raise();
      }
    }
    private void OnNewPackageContentsFound(object srouce, FileSystemEventArgs e) {
      lock(NewPackageContentsPaths.s_instance) {
        NewPackageContentsPaths.s_instance.Add(e.FullPath);
        eEvent.Raise();
      }
    }
    private void OnNewApplicationPluginsFolderFound(object source, FileSystemEventArgs e) {
      initBundleWatcher(e.FullPath);
    }
    private List<FileSystemWatcher> bundleWatchers = new List<FileSystemWatcher>();
  }
}
