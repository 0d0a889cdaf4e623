/*
 * Static helpers that fetch plant project content from the cloud service. They look up one project
 * item, list the P&ID items of a project, download an item to a local file, and poll a
 * notification job until it ends. Asynchronous client calls are run through Task.Run and blocked
 * on with Wait, so each caller's thread is held for the whole network exchange. DownloadPlantItem
 * takes the Region and ProjectInfo of a CloudDocProject.
 */
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Projects.Client;
using Autodesk.ProcessPower.P360.Data;
using Newtonsoft.Json;
using PnIDModeler.Web;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PnIDModeler
{
    public class CloudDocumentService
    {
        public static string FILEITEM = "FILE";
        public static string FOLDERITEM = "FOLDER";
        public static string SYMBOLFILENAME = "SubstitutionPalettes.xml";

        /// <summary>
        /// Returns null when the response is not a GetProjectItemInfoResponse. Exceptions from
        /// building or sending the request reach the caller unchanged.
        /// </summary>
        public static ProjectItemInfo GetProjectItem(string region, string projectId, string itemType, string itemName)
        {
            try
            {
                GetProjectItemInfoRequest projIteminfo = AdWebServices.CreateGetProjectItemInfoRequest(region, projectId, itemType, itemName); 
                GetProjectItemInfoResponse response = projIteminfo.GetResponse() as GetProjectItemInfoResponse;
                if (response == null)
                    return null;

                return response.ProjectItem;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Does nothing when the project has no ProjectInfo or the item is null. Otherwise it
        /// downloads only when bOverride is set and the local write time differs from ModifiedAt,
        /// and then applies bReadOnly whenever the file exists.
        /// </summary>
        public static void DownloadPlantItem(CloudDocProject plantProj, ProjectItemInfo pIteminfo, string fname, bool bOverride, bool bReadOnly)
        {
            ProjectInfo projInfo = plantProj.ProjectInfo;

            if (projInfo == null || pIteminfo == null)
            {
                return;
            }

            try
            {
                bool bFileExist = File.Exists(fname);
                Utils.CreateLocalFolder(Path.GetDirectoryName(fname), DateTime.Now);

                // For a missing file, File.GetLastWriteTimeUtc reports a fixed early time, and a
                // null ModifiedAt also compares unequal. Either case leads to a download when
                // bOverride is set.
                if (pIteminfo.ModifiedAt != File.GetLastWriteTimeUtc(fname) && bOverride)
                {
                    IPlantProjectsClient ProjectsClient = PnIDModeler.Web.ProjectsService.Instance.Client(plantProj.Region);

                    // The content is first fetched into the temp folder under the item's bare file
                    // name and only then copied over fname. This leaves fname as it was if the
                    // download fails.
                    string actualFileName = Path.GetTempPath() + Path.GetFileName(pIteminfo.Name);

                    Autodesk.Plant.Common.Entities.DownloadFileRequest request = new DownloadFileRequest()
                    {
                        AcmNamespace = projInfo.Namespace.Trim(' '),
                        FileName = actualFileName.Trim(' '),
                        BucketKey = projInfo.Bucket.Trim(' '),
                        ObjectKey = pIteminfo.A360Id.Trim(' ')
                    };
                    bool downloaded = false;
                    var tokenSource2 = new CancellationTokenSource();
                    var ct = tokenSource2.Token;
                    // Wait blocks until the task ends, and an exception inside the task surfaces
                    // from Wait as an AggregateException.
                    Task.Run (async () =>
                    {
                        try
                        { 
                            downloaded = await ProjectsClient.DownloadFile(request, ct);
                        }
                        catch (Exception e)
                        {
                            throw;
                        }
                    }).Wait();

                    // A false result from DownloadFile becomes an exception, so the copy and the
                    // timestamp steps are skipped.
                    if (!downloaded)
                    {
                        throw (new Exception("File to download file"));
                    }

                    Utils.OverwriteFileForced(actualFileName, fname);
                    File.Delete(actualFileName);

                    /// set the datatime stamps
                    DateTimeOffset ModifiedDTO = pIteminfo.ModifiedAt.GetValueOrDefault();
                    // Stamping the server's modified time onto the local copy makes the comparison
                    // above equal on the next call, so an unchanged item is not fetched again.
                    Utils.SetLastWriteTimeForced(fname, ModifiedDTO.LocalDateTime);
                }
                // set the File attribute
                if (File.Exists(fname))
                {
                    Utils.SetFileReadOnly(fname, bReadOnly);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns null for a null or empty projectId. The items requested are of the PnId part
        /// type under the ROOT folder.
        /// </summary>
        public static List<ProjectItemInfo> GetPlantItemInfo(string region, string projectId)
        {
            if (string.IsNullOrEmpty(projectId))
            {
                return null;
            }
            SyncMetadata syncMetadata = new SyncMetadata()
            {
                ProjectId = projectId.ToString(),
                ProjectPartType = "PnId",
                ProjectFolderId = "ROOT"
            };
            // API version 1 sends the request to the AdWebServices.US region whatever the region
            // argument is. It reads the list from the '.projectitemsinfo' JSON entry of a zip
            // stream and returns null if that entry is absent.
            if (ProjectsService.Instance.P360APIVersion == 1)
            {
                using (CheckOutProjectItemsRequest abRequest = AdWebServices.CreateCheckOutProjectItemsRequest(AdWebServices.US, projectId, syncMetadata))
                {
                    using (CheckOutProjectItemsResponse response = abRequest.GetResponse() as CheckOutProjectItemsResponse)
                    {
                        using (Stream stream = response.Open())
                        {
                            using (ZipArchive archive = new ZipArchive(stream))
                            {
                                var projectsInfo = (List<ProjectItemInfo>)ReadObjectFromArchiveEntry<List<ProjectItemInfo>>(archive, ".projectitemsinfo");
                                return projectsInfo;
                            }
                        }
                    }
                }
            }
            using (CheckOutProjectItemsRequest createRequest = AdWebServices.CreateCheckOutProjectItemsRequest(region, projectId, syncMetadata))
            {
                using (CheckOutProjectItemsResponse response = createRequest.GetResponse() as CheckOutProjectItemsResponse)
                {
                    CheckOutProjectItemsInfo projinfo = response.CheckOutInfo;
                    var projectItemInfo = projinfo.Items;
                    // Walking backwards lets RemoveAt drop null items and items without an Id
                    // without shifting entries not yet checked. For example, in [a, null, b], b at
                    // index 2 is checked first, then index 1 is removed, and a stays at index 0.
                    for (int i = projectItemInfo.Count - 1; i >= 0; i--)
                    {
                        if(projectItemInfo[i] == null || projectItemInfo[i].Id == null)
                        {
                            projectItemInfo.RemoveAt(i);
                        }
                    }
                    return projectItemInfo;
                }
            }
        }

        /// <summary>
        /// Read an object from zip archive.
        /// </summary>
        /// <typeparam name="Type">The type of the object to read.</typeparam>
        /// <param name="archive">The source zip archive.</param>
        /// <param name="name">The name of the entry to read.</param>
        /// <returns>The object deserialized from the entry if the entry exists, otherwise returns null.</returns>
        internal static object ReadObjectFromArchiveEntry<Type>(ZipArchive archive, string name)
        {
            // The entry name must match exactly. A missing entry returns null instead of throwing,
            // and the result is typed object, so callers cast it.
            var entry = archive.GetEntry(name);
            if (entry != null)
            {
                using (Stream stream = entry.Open())
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        string json = sr.ReadToEnd();
                        return JsonConvert.DeserializeObject<Type>(json);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Wait for the server request to complete.
        /// </summary>
        /// <param name="jobid">The request Id.</param>
        /// <param name="region">The region of the notification service.</param>
        /// <param name="maxWaitCycles">The maximum number of one second wait cycles.</param>
        /// <param name="callback">Called with the current cycle while the job is pending.</param>
        /// <returns>The remote job status description object.</returns>
        internal static PlantNotificationJob WaitJobRequestComplete(string jobid, string region, int maxWaitCycles, Action<int> callback)
        {
            PlantNotificationJob job = null;

            var waitTime = 1; // seconds
            var currCycle = 1;
            // Status checks ignore case: 'Failed' throws and 'Completed' returns the job. The loop
            // ends once currCycle reaches maxWaitCycles, so a value of 3 allows two polls, at
            // cycles 1 and 2, before the time-out exception. A value of 1 or less still polls
            // once.
            do
            {
                Task.Run(async () =>
                {
                    job = await ProjectsService.Instance.NotificationClient(region).GetJob(jobid);
                }).Wait();

                if (string.Compare(job.Status, "Failed", true) == 0)
                {
                    throw new Exception("Plant job failed!");
                }
                if (string.Compare(job.Status, "Completed", true) == 0)
                {
                    return job;
                }
                if (callback != null)
                {
                    callback(currCycle);
                }

                System.Threading.Thread.Sleep(waitTime * 1000);

                currCycle++;

            } while (currCycle < maxWaitCycles);

            throw new Exception("Plant job time out!");
        }
    }
}
