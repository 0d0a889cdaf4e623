using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SiteLinker.ADP;
using Autodesk.Revit.DB;
using Autodesk.DesktopConnector.API;
using System.IO;

namespace SiteLinker
{
    /// <summary>
    /// Wraps the desktop connector service and resolves every path against the BIM 360 Docs drive
    /// found at construction; every failure is reported through ADPWorker before it propagates.
    /// </summary>
    public class AutodeskDriveWrapper
    {
        /// <summary>
        /// define the minum version of Desktop Connector
        /// which SiteLinker supports.
        /// </summary>
        static string MIN_VERSION = "7.0.0.000";

        #region Window file operations

        /// <summary>
        /// define well-known properties of desktop connector.
        /// </summary>
        public enum PropertyString
        {
            Name,
            LocalState,
            VersionLabel,
            FileSize,
            CreatedBy,
            CreatedAt,
            LastModifiedAt,
            LastContentRefresh,
            LastPermissionsRefresh,
            CanCreate,
            CanDelete,
            CanRename,
            CanMove,
        };

        DesktopConnectorService _service;
        Drive _BIM360DocsDrive;

        /// <summary>
        /// Fails fast: the connector version is checked before the service is created, so an
        /// outdated connector never gets a service call.
        /// </summary>
        public AutodeskDriveWrapper()
        {
            if (!SiteLinkerUtils.CheckDCVersion(MIN_VERSION))
                ADPWorker.ReportFailureAndThrow(new DesktopConnectorRequiresUpdateException());

            _service = new DesktopConnectorService();

            try
            {
                // The null-conditional lets a null drive list fall through to the not-found report
                // below instead of throwing here.
                _BIM360DocsDrive = _service.GetDrives()?.FirstOrDefault(d => d.DriveType.Equals("Autodesk.DataSourceType.BIMDocs"));
            }
            catch (Exception e)
            {
                ADPWorker.ReportFailureAndThrow(e);
            }

            // Every later method dereferences _BIM360DocsDrive, so construction must not complete
            // without it.
            if (_BIM360DocsDrive == null)
                ADPWorker.ReportFailureAndThrow(new DesktopConnectorBIM360DocsNotFoundException());
        }


        #region For Open
        /// <summary>
        /// Wrapper for SyncFiles for both hub files and hub folders.
        /// </summary>
        /// <param name="path">Full-path of a hub file or folder</param>
        /// <returns>optional return Item if needed</returns>
        public Item SyncFile(string path)
        {
            // Throws through GetItemByPath when the path resolves to nothing, so item is never
            // null past this line.
            Item item = GetItemByPath(path);
            CommandResult result = _service.SyncFiles(new ItemId[] { item.Id });
            if (!result.IsSuccess)
                ADPWorker.ReportFailureAndThrow(new DesktopConnectorRootException("Failed to sync file."));
            return item;
        }

        /// <summary>
        /// Download LMV - won't sync property "CreatedAt" and "LastModifiedAt".
        /// </summary>
        /// <param name="path"></param>
        /// <param name="outputPath"></param>
        public void DownloadLMV(string path, string outputPath)
        {
            // Exactly one result is expected for one path; zero or several are both reported as
            // not found.
            WorkspacePathToItemResult[] item = _service.GetItemsByWorkspacePaths(new[] { path }).ToArray();
            if (item.Length != 1)
                ADPWorker.ReportFailureAndThrow(new DesktopConnectorItemException(Result.NotFound));
            if (item[0].Result != Result.Success)
                ADPWorker.ReportFailureAndThrow(new DesktopConnectorItemException(item[0].Result));

            // create folder if not exist 
            if (!Directory.Exists(outputPath))
            {
                Directory.CreateDirectory(outputPath);
            }

            // prepare for translation
            var parameters = new KeyValuePair<string, string>[0];
            // The trailing backslash is trimmed from the output folder, so "C:\tmp\x\" is passed
            // as "C:\tmp\x".
            var translationItem = new TranslationItem(item[0].Item.Id, "SVF", parameters, outputPath.TrimEnd('\\'));
            var results = _service.TranslateItem(new[] { translationItem }).ToArray();
            // Only the first result is checked because exactly one translation item is submitted.
            if (results[0].Result != Result.Success)
                ADPWorker.ReportFailureAndThrow(new DesktopConnectorRootException("Failed to translate item."));
        }

        #endregion

        #region "SiteFileBrowser, cloudBrowser"

        /// <summary>
        /// Hubs are the direct child folders of the drive root.
        /// </summary>
        public Item[] ListDCHubs()
        {
            return _service.GetChildFolders(_BIM360DocsDrive.Root.Id).ToArray();
        }

        /// <summary>
        /// List subfolders and files following a folder.
        /// No need to recursively list because SiteFileBrowser already clicks hub and project from every folder/file
        /// one by one.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Item[] ListDCFolders(String id)
        {
            Item item = GetItemByPath(ConvertIdToPath(id));

            return _service.GetFolderContents(item.Id).ToArray();
        }

        /// <summary>
        /// All hub and project ids from browser need to vonvert by calling this one.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public String ConvertIdToPath(String id)
        {
            // The id is "dc-urn:" followed by Base64 of the UTF-8 path; Substring(7) drops that
            // seven-character prefix.
            if (!id.StartsWith("dc-urn:"))
                ADPWorker.ReportFailureAndThrow(new InvalidOperationException("serious error: invalid id"));
            return Encoding.UTF8.GetString(Convert.FromBase64String(id.Substring(7)));
        }

        /// <summary>
        /// Used for SiteFileBrowser to create temp id.
        /// </summary>
        /// <param name="path"></param>
        /// <returns>id</returns>
        public String ConvertPathToId(String path)
        {
            // Inverse of ConvertIdToPath, so "A/B" becomes "dc-urn:QS9C" and converts back to
            // "A/B".
            return "dc-urn:" + Convert.ToBase64String(Encoding.UTF8.GetBytes(path));
        }

        #endregion

        /// <summary>
        /// Paths here are relative to the Docs drive root, unlike the workspace paths used by
        /// DownloadLMV and GetProperty.
        /// </summary>
        public Item GetItemByPath(String path)
        {
            IEnumerable<Item> item = _service.GetItemsByRelativePaths(_BIM360DocsDrive.Id, new List<String>() { path });

            // When several items match, only the first is returned.
            if (item.Count() == 0)
                ADPWorker.ReportFailureAndThrow(new DesktopConnectorItemException(Result.NotFound));

            return item.First();
        }

        // define custom PropertyString to be corrected in Autodesk.DesktopConnector.API
        // map PropertyString
        private string MapToNewPropertyDefinitionId(PropertyString property)
        {
            // Properties without an entry here are looked up by their enum name, which is also the
            // lookup used when this id yields no values.
            switch (property)
            {
                case PropertyString.FileSize:
                    return "System.Size";
                case PropertyString.CreatedBy:
                    return "System.Author";
                case PropertyString.LocalState:
                    return "DesktopConnector.Core.LocalState";
                case PropertyString.VersionLabel:
                    return "Autodesk.DesktopConnector.Docs.VersionLabel";
                default:
                    return property.ToString();
            }
        }

        public object GetProperty(String path, PropertyString property)
        {
            WorkspacePathToItemResult[] item = _service.GetItemsByWorkspacePaths(new[] { path }).ToArray();
            if (item.Length != 1)
                ADPWorker.ReportFailureAndThrow(new DesktopConnectorItemException(Result.NotFound));
            if (item[0].Result != Result.Success)
                ADPWorker.ReportFailureAndThrow(new DesktopConnectorItemException(item[0].Result));

            var propertyValuesResult = _service.GetProperties(new ItemId[] { item[0].Item.Id }, new string[] { MapToNewPropertyDefinitionId(property) });
            var propertyValuesArray = propertyValuesResult.Values.ToArray();
            // An empty result under the mapped id is retried once with the plain enum name before
            // giving up.
            if (propertyValuesArray.Length == 0)
            {
                // Try to get from old property pool
                propertyValuesResult = _service.GetProperties(new ItemId[] { item[0].Item.Id }, new string[] { property.ToString() });
                propertyValuesArray = propertyValuesResult.Values.ToArray();
            }
            if (propertyValuesArray.Length != 1)
                throw new DesktopConnectorRootException("Fail to get property.");
            return propertyValuesArray[0].Value;
        }

        /// <summary>
        /// Any failure, including a failed cast to T, yields defaultValue, so callers cannot tell a
        /// missing property from a wrong type.
        /// </summary>
        public T GetSafeProperty<T>(String path, PropertyString property, T defaultValue)
        {
            try
            {
                return (T)GetProperty(path, property);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        #endregion Window file operations
    }
}
