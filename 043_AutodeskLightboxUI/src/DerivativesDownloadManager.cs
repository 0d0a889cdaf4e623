/*
 * Downloads one model version's SVF viewable and every file it references into a local folder
 * named after the version id. The constructor creates that folder, and `DownloadSvfAssetsAsync`
 * drives the rest in order. It fetches the root manifest and saves it as manifest.json, then picks
 * the .svf resource for the requested view and downloads and writes it. It then reads the
 * manifest.json packed inside the .svf zip to list child asset URIs, fetches those in parallel and
 * writes them in parallel. `LocalPathToSvfFile` is set as a side effect of picking the resource,
 * and gateway failures are logged and turned into a false result.
 */
using Autodesk.Revit.ApplicationServices;
using LightboxCore.Derivatives;
using static LightboxCore.Engine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.CoordinationModelDB.ForgeUtils;

namespace Autodesk.LightboxUI
{
    public class DerivativesDownloadManager
    {
        /// <summary>
        /// Target folder joined with the version id; every file this class writes lands under it,
        /// keeping versions apart.
        /// </summary>
        public string AssetsRootFolder { get; private set; }
        /// <summary>
        /// Set only by GetSvfDerivativeUrn when a matching resource is found, so it stays null
        /// until a download has located the view.
        /// </summary>
        public string LocalPathToSvfFile { get; private set; }
        private string _base64VersionId;
        private string _targetFolder;

        public DerivativesDownloadManager(string base64VersionId, string targetFolder)
        {
            _base64VersionId = base64VersionId;
            _targetFolder = targetFolder;
            try
            {
                // CreateDirectory does nothing if the folder already exists; any failure here
                // becomes InitializationException carrying the original message.
                AssetsRootFolder = Path.Combine(_targetFolder, _base64VersionId);
                Directory.CreateDirectory(AssetsRootFolder);
            }
            catch (Exception e)
            {
                var msg = string.Format("Cannot initialize derivative assets folder \n {0}", e.Message);
                throw new InitializationException(msg);
            }
        }

        /// <summary>
        /// Returns the URN of the first .svf resource whose ViewableName equals modelViewName
        /// ignoring case and whose path relative to the manifest URN is not blank. It returns null
        /// for a null manifest, a blank view name or no match, and as a side effect it records the
        /// matching local path.
        /// </summary>
        private string GetSvfDerivativeUrn(Manifest manifest, string modelViewName)
        {
            string derivativeUrn = null;
            if (manifest != null && !string.IsNullOrWhiteSpace(modelViewName))
            {
                var resources = DerivativeManifestsUtils.FindRelevantResources(manifest);
                if (resources != null && resources.Any())
                {
                    foreach (var resource in resources)
                    {
                        if (string.Equals(Path.GetExtension(resource.LocalFileName), ".svf", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var localPath = DerivativeManifestsUtils.ExtractLocalPath(resource.Urn, manifest.Urn);
                            if (!string.IsNullOrWhiteSpace(localPath) &&
                                !string.IsNullOrEmpty(resource.ViewableName) && string.Compare(resource.ViewableName, modelViewName, true) == 0)
                            {
                                derivativeUrn = resource.Urn;
                                // Leading separators are trimmed because Path.Combine drops the
                                // root folder when its second argument is rooted:
                                // "/output/0/0.svf" becomes "output/0/0.svf", so root "C:\t\abc"
                                // gives "C:\t\abc\output\0\0.svf" after GetFullPath normalises the
                                // separators.
                                localPath = localPath.TrimStart('/', '\\');
                                var combinedFile = Path.Combine(AssetsRootFolder, localPath);
                                LocalPathToSvfFile = Path.GetFullPath(combinedFile);
                                break;
                            }
                        }
                    }
                }
            }
            return derivativeUrn;
        }

        /// <summary>
        /// Replaces the file with the entire stream contents and returns false only when the stream
        /// is null; write errors propagate to the caller.
        /// </summary>
        private async Task<bool> WriteAssetDataToFileAsync(MemoryStream dataStream, string file)
        {
            bool ret = false;
            if (dataStream != null)
            {
                using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    // Rewinding is required because callers hand over streams whose position is at
                    // the end, for example right after a StreamWriter flush.
                    dataStream.Position = 0;
                    await dataStream.CopyToAsync(fs);
                    fs.Flush();
                    fs.Close();
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Treats the downloaded .svf bytes as a zip archive and reads its manifest.json. For each
        /// entry in "assets" it resolves the URI against the .svf URN, so a base ending in
        /// output/1/0.svf with URI "0.pf" gives one ending in output/1/0.pf.
        /// </summary>
        private List<string> GetSvfResourcesUrns(MemoryStream dataStream, string derivativeUrn)
        {
            var resources = new List<string>();

            JObject manifestJsonContent = null;

            // ToArray copies the whole buffer whatever the current position, so reading works even
            // though the earlier file write left the position at the end.
            ZipArchive unzip = new ZipArchive(new MemoryStream(dataStream.ToArray()));
            var manifestZipEntry = unzip.GetEntry("manifest.json");
            using (Stream manifestFileStream = manifestZipEntry.Open())
            {
                using (StreamReader reader = new StreamReader(manifestFileStream))
                {
                    manifestJsonContent = JObject.Parse(reader.ReadToEnd().ToString());
                }
            }

            // Get child asset paths (relative to their parents)
            if (manifestJsonContent != null)
            {
                foreach (var entry in manifestJsonContent["assets"])
                {
                    var assetUrn = entry["URI"].Value<string>();
                    // URIs containing "embed:/" are skipped and never downloaded.
                    if (!assetUrn.Contains("embed:/"))
                    {
                        Uri childUri = new Uri(new Uri(derivativeUrn), assetUrn);
                        resources.Add(childUri.ToString());
                    }
                }
            }

            return resources;
        }

        /// <summary>
        /// Maps an asset URN to a path under AssetsRootFolder the same way GetSvfDerivativeUrn
        /// does. It creates any missing subfolders before writing, and the result is whatever the
        /// write returns.
        /// </summary>
        private async Task<bool> SaveAssetToFileAsync(string manifestUrn, string assetFileUrn, MemoryStream dataStream)
        {
            bool ret = false;

            // Some assets may be in subfolders. The asset id (as per the SVF manifest) identifies the relative path
            var localPath = DerivativeManifestsUtils.ExtractLocalPath(assetFileUrn, manifestUrn);
            localPath = localPath.TrimStart('/', '\\');
            var combinedFile = Path.Combine(AssetsRootFolder, localPath);
            var finalFilePath = Path.GetFullPath(combinedFile);
            Directory.CreateDirectory(Path.GetDirectoryName(finalFilePath));
            var res = await WriteAssetDataToFileAsync(dataStream, finalFilePath);
            ret = res;

            return ret;
        }

        /// <summary>
        /// Writes every (URN, stream) pair concurrently, and exceptions surfacing from the combined
        /// await are logged, not thrown. An empty collection yields true, since zero successes
        /// equal zero tasks.
        /// </summary>
        private async Task<bool> DownloadAssetFileAsyncInParallel(string manifestUrn, ICollection<Tuple<string, MemoryStream>> downloadInfo)
        {
            bool ret = false;
            ConcurrentBag<bool> bag = new ConcurrentBag<bool>();
            var tasks = downloadInfo.Select(async (elem) => {
                ret = await SaveAssetToFileAsync(manifestUrn, elem.Item1, elem.Item2);
                bag.Add(ret);
            }).ToList();

            var whenAll = Task.WhenAll(tasks.ToArray());
            try
            {
                await whenAll;
            }
            catch (Exception e)
            {
                //Swallow
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(e.Message, "Dana Ellis", "26-Jan-2024");
            }
            // Success needs one true per task, so with three tasks where one write threw, the bag
            // holds two values and the result is false; the status loop below then also checks
            // that each task ran to completion.
            ret = bag.Count(x => x == true) == tasks.Count();
            foreach (var t in tasks)
            {
                if (t.Status != TaskStatus.RanToCompletion)
                {
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("SaveAssetToFile task did not run to completion!", "Dana Ellis", "26-Jan-2024");
                    ret = false;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Fetches each URN concurrently; a failed or null fetch is logged and left out, so the
        /// list can be shorter than the input and its order follows completion, not input order.
        /// The caller detects gaps by comparing counts.
        /// </summary>
        private async Task<List<Tuple<string, MemoryStream>>> GetAssetDataStreamAsyncInParallel(ICollection<string> urns, string region)
        {
            ConcurrentBag<Tuple<string, MemoryStream>> bag = new ConcurrentBag<Tuple<string, MemoryStream>>();
            var tasks = urns.Select(async (elem) => {
                MemoryStream res = null;
                try
                {
                    res = await ForgeGateway.GetDerivativeStream(_base64VersionId, elem, region);
                }
                catch (Exception e)
                {
                    var msg = $"Error obtaining coordination model derivative resource: \n{e.Message}";
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(msg, "Alex Morgan", "2024/05/27");
                }
                if (res != null) bag.Add(Tuple.Create(elem, res));
            }).ToList();
            var whenAll = Task.WhenAll(tasks.ToArray());
            try
            {
                await whenAll;
            }
            catch (Exception e)
            {
                //Swallow
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(e.Message, "Dana Ellis", "26-Jan-2024");
            }
            foreach (var t in tasks)
            {
                if (t.Status != TaskStatus.RanToCompletion)
                {
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("GetAssetDataStream task did not run to completion!", "Dana Ellis", "26-Jan-2024");
                    break;
                }
            }
            return bag.ToList();
        }

        /// <summary>
        /// Returns null when the version id is blank or the fetch fails. When download is true, it
        /// also writes the serialized manifest as manifest.json in AssetsRootFolder; the write
        /// result is not checked.
        /// </summary>
        private async Task<Manifest> GetRootManifestAsync(string region, bool download = true)
        {
            Manifest manifest = null;
            if (!string.IsNullOrWhiteSpace(_base64VersionId))
            {
                try
                {
                    manifest = await ForgeGateway.GetVersionManifest(_base64VersionId, region);
                }
                catch (Exception e)
                {
                    var msg = $"Error obtaining coordination model manifest: \n{e.Message}";
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(msg, "Alex Morgan", "2024/05/27");
                }
                if (manifest != null)
                {
                    // download manifest in order to be read from LMV as well
                    if (download)
                    {
                        var localManifestFile = Path.Combine(AssetsRootFolder, "manifest.json");
                        var manifestContent = JsonConvert.SerializeObject(manifest);
                        if (!string.IsNullOrWhiteSpace(manifestContent))
                        {
                            MemoryStream stream = new System.IO.MemoryStream();
                            StreamWriter sw = new System.IO.StreamWriter(stream);
                            sw.Write(manifestContent);
                            // Flush pushes the text into the memory stream and leaves its position
                            // at the end, which WriteAssetDataToFileAsync rewinds.
                            sw.Flush();
                            var res = await WriteAssetDataToFileAsync(stream, localManifestFile);
                        }
                    }
                }
            }
            return manifest;
        }

        /// <summary>
        /// Public entry point. It returns true only when the .svf was saved and every child asset
        /// was both fetched and written; on true, LocalPathToSvfFile holds the full .svf path.
        /// </summary>
        public async Task<bool> DownloadSvfAssetsAsync(string modelViewName, string projectRegion)
        {
            bool ret = false;
            bool downloadManifest = true;
            Manifest manifest = await GetRootManifestAsync(projectRegion, downloadManifest);
            if (manifest != null)
            {
                var svfDerivativeUrn = GetSvfDerivativeUrn(manifest, modelViewName);

                MemoryStream dataStream = null;
                try
                {
                    dataStream = await ForgeGateway.GetDerivativeStream(_base64VersionId, svfDerivativeUrn, projectRegion);
                }
                catch (Exception e)
                {
                    var msg = $"Error obtaining coordination model derivative resource: \n{e.Message}";
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(msg, "Alex Morgan", "2024/05/27");
                }

                if (dataStream != null)
                {
                    // The same stream is read again below to list child assets, so it must stay
                    // alive after this write.
                    ret = await SaveAssetToFileAsync(manifest.Urn, svfDerivativeUrn, dataStream);
                }

                if (ret)
                {
                    // ret can only be true here after a successful write, which guarantees
                    // dataStream is not null.
                    var assetsUrns = GetSvfResourcesUrns(dataStream, svfDerivativeUrn);
                    var assetsInfo = await GetAssetDataStreamAsyncInParallel(assetsUrns, projectRegion);
                    // Any missing asset skips the writes and reports failure, with only the .svf
                    // saved.
                    if (assetsInfo.Count == assetsUrns.Count())
                    {
                        ret = await DownloadAssetFileAsyncInParallel(manifest.Urn, assetsInfo);
                    }
                    else
                    {
                        ret = false;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Thrown only by the constructor when the assets folder cannot be set up; the
        /// multithreaded manager catches it and clears that version's timestamps.
        /// </summary>
        public class InitializationException : Exception
        {
            public InitializationException() : base()
            {
            }
            public InitializationException(string message) : base(message)
            {
            }

            public InitializationException(string message, Exception innerException) : base(message, innerException)
            {
            }
        }

    }
}
