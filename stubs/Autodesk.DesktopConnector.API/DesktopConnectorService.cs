// Stand-in for the desktop connector client library (Autodesk.DesktopConnector.API): the connector's service. The connector keeps its cloud drives
// synced in a workspace folder on this machine; here that folder is named by the setting WorkspaceRoot (environment variable
// DESKTOP_CONNECTOR_WORKSPACE), each of its subfolders is a drive of type "Autodesk.DataSourceType.<folder name>", and a
// drawing's translation to SVF unpacks the viewable package that the synced file carries as a zip archive.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Autodesk.DesktopConnector.API
{
    public class DesktopConnectorService
    {
        /// <summary>Stand-in plumbing: the connector's workspace folder on this machine.</summary>
        public static string WorkspaceRoot { get; set; } = Environment.GetEnvironmentVariable("DESKTOP_CONNECTOR_WORKSPACE");

        public DesktopConnectorService()
        {
            if (string.IsNullOrEmpty(WorkspaceRoot) || !Directory.Exists(WorkspaceRoot))
                throw new ApiException("The desktop connector is not running.");
        }

        public IEnumerable<Drive> GetDrives()
        {
            return Directory.GetDirectories(WorkspaceRoot).OrderBy(d => d).Select(d => new Drive
            {
                Id = new ItemId(d),
                DriveType = "Autodesk.DataSourceType." + Path.GetFileName(d),
                Root = ToItem(d, d),
            }).ToList();
        }

        public IEnumerable<Item> GetChildFolders(ItemId folderId)
        {
            var drive = DriveOf(folderId.Value);
            return Directory.GetDirectories(folderId.Value).OrderBy(d => d).Select(d => ToItem(drive, d)).ToList();
        }

        public IEnumerable<Item> GetFolderContents(ItemId folderId)
        {
            var drive = DriveOf(folderId.Value);
            return Directory.GetFileSystemEntries(folderId.Value).OrderBy(d => d).Select(d => ToItem(drive, d)).ToList();
        }

        public IEnumerable<Item> GetItemsByRelativePaths(ItemId driveId, IEnumerable<string> relativePaths)
        {
            return relativePaths.Select(p => Path.Combine(driveId.Value, p.Replace('\\', Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar)))
                .Where(p => File.Exists(p) || Directory.Exists(p)).Select(p => ToItem(driveId.Value, p)).ToList();
        }

        public IEnumerable<WorkspacePathToItemResult> GetItemsByWorkspacePaths(IEnumerable<string> workspacePaths)
        {
            return workspacePaths.Select(p =>
            {
                var drive = File.Exists(p) || Directory.Exists(p) ? DriveOf(p) : null;
                return drive == null
                    ? new WorkspacePathToItemResult { Result = Result.NotFound }
                    : new WorkspacePathToItemResult { Result = Result.Success, Item = ToItem(drive, p) };
            }).ToList();
        }

        public CommandResult SyncFiles(ItemId[] ids)
        {
            return new CommandResult { IsSuccess = ids.All(id => File.Exists(id.Value) || Directory.Exists(id.Value)) };
        }

        public IEnumerable<TranslationResult> TranslateItem(TranslationItem[] items)
        {
            return items.Select(item =>
            {
                if (item.Format != "SVF" || !File.Exists(item.Id.Value))
                    return new TranslationResult { Result = Result.NotFound };
                try
                {
                    using (var archive = ZipFile.OpenRead(item.Id.Value))
                    {
                        foreach (var entry in archive.Entries.Where(e => e.Name.Length > 0))
                        {
                            var target = Path.Combine(item.OutputPath, entry.FullName);
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            entry.ExtractToFile(target, true);
                        }
                    }
                    return new TranslationResult { Result = Result.Success };
                }
                catch (InvalidDataException)
                {
                    return new TranslationResult { Result = Result.Failure };
                }
            }).ToList();
        }

        /// <summary>The file system's properties of the items: System.Size, DesktopConnector.Core.LocalState.</summary>
        public PropertyValuesResult GetProperties(ItemId[] ids, string[] propertyIds)
        {
            var values = new List<PropertyValue>();
            foreach (var id in ids)
            {
                foreach (var property in propertyIds)
                {
                    object value = null;
                    if (property == "System.Size" && File.Exists(id.Value))
                        value = new FileInfo(id.Value).Length;
                    else if (property == "DesktopConnector.Core.LocalState")
                        value = "Synced";
                    if (value != null)
                        values.Add(new PropertyValue { ItemId = id, PropertyDefinitionId = property, Value = value });
                }
            }
            return new PropertyValuesResult { Values = values };
        }

        private static string DriveOf(string path)
        {
            var full = Path.GetFullPath(path);
            return Directory.GetDirectories(WorkspaceRoot).Select(Path.GetFullPath)
                .FirstOrDefault(d => full == d || full.StartsWith(d + Path.DirectorySeparatorChar))
                ?? throw new ApiException("Not in a connector drive: " + path);
        }

        private static Item ToItem(string drive, string path)
        {
            var isFolder = Directory.Exists(path);
            var relative = Path.GetFullPath(path).Substring(Path.GetFullPath(drive).Length).Trim(Path.DirectorySeparatorChar);
            return new Item
            {
                Id = new ItemId(path),
                Name = Path.GetFileName(path),
                RelativePath = relative.Replace(Path.DirectorySeparatorChar, '\\'),
                WorkspacePath = path,
                IsFolder = isFolder,
                LastModifiedDate = isFolder ? Directory.GetLastWriteTime(path) : File.GetLastWriteTime(path),
            };
        }
    }
}
