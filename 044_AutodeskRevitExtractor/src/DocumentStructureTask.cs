/*
 * Collects status reports from extraction threads into shared caches and writes bubble.json files
 * from them. Each report fills one cache: document properties, resource nodes, view information or
 * error messages. Per-view and per-resource reports write a sub-bubble beside their artifact and
 * then announce that folder as ready. The initial-bubble report seeds the view list and database
 * resources and writes the skeleton bubble under the output folder. SaveBubble later rewrites that
 * skeleton from everything gathered. Every bubble write goes through one static lock shared by all
 * instances.
 */
using log4net;

using Autodesk.RevitExtractor.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.ExtractorUtility;
using Autodesk.ExtractorUtility.Log;
using Autodesk.ExtractorUtility.Progress;
using ExtractorToolkitInterop;

namespace Autodesk.RevitExtractor
{
    /// <summary>
    /// Manage the coordinate between multiple threads that filled in the document structure.
    /// </summary>
    public class DocumentStructureTask : IMessageReceiver
    {
         private static readonly ILog log = LogManager.GetLogger(typeof(DocumentStructureTask));

        /// <summary>
        /// Holds both View3DInformation and View2DInformation entries. The initial-bubble report
        /// seeds it, VIEWINFO reports replace entries matched on UniqueId, and THUMBNAILINFO
        /// reports set ThumbnailFile on entries matched by Id.
        /// </summary>
        private readonly List<GeometryNodeInformation> _viewsInformation;
        /// <summary>
        /// Error messages gathered through AddMessage; mergeMessages regroups them by code before
        /// each skeleton write.
        /// </summary>
        private readonly List<GeometryNodeMessage> _messages;
        /// <summary>
        /// Resource nodes kept unique by BubbleURN through CacheResource, except the database and
        /// model-data entries, which the initial-bubble report appends directly.
        /// </summary>
        private readonly List<ResourceNodeInfomation> _docResInfoList;

        /// <summary>
        /// Same value as the output path; passed to every writer call as the root that staged files
        /// are resolved against.
        /// </summary>
        private readonly string _stagingFoldersRootRoot;
        /// <summary>
        /// A list of pairs rather than a dictionary, so repeated keys are kept in arrival order and
        /// written as separate properties.
        /// </summary>
        private readonly IList<KeyValuePair<string, string>> _docInfoList;
        private readonly string _rvtPath;
        private readonly string _outputPath;
        private readonly ErrorMessageManager _errMsgMgr;

        /// <summary>
        /// The SelfDocumentIdentity received with the initial bubble information.
        /// Written as a document-level FileProperty by SaveInitialBubble/SaveBubble when present.
        /// </summary>
        private SelfDocumentIdentity _selfDocumentIdentity;

        // locker for writing bubble.json files
        private static readonly object lockOnBubbleWritting = new object();

        /// <summary>
        /// The path of initial bubble
        /// </summary>
        public string SkeletonBubblePath { get; }

        /// <summary>
        /// A constructor of DocumentStructureTask
        /// </summary>
        /// <param name="rvtPath">The path of the model file</param>
        /// <param name="outputPath">The directory to put the outputs</param>
        public DocumentStructureTask(string rvtPath, string outputPath, ErrorMessageManager errMgr)
        {
            _rvtPath = rvtPath;
            _outputPath = outputPath;
            // The skeleton bubble always sits in an "output" subfolder, created here if missing;
            // for an outputPath of C:\work the path becomes C:\work\output\bubble.json.
            string outputFolder = Path.Combine(outputPath, "output");
            if (!Directory.Exists(outputFolder))
            {
                Directory.CreateDirectory(outputFolder);
            }
            SkeletonBubblePath = Path.Combine(outputFolder, "bubble.json");
            _stagingFoldersRootRoot = outputPath;

            _docInfoList = new List<KeyValuePair<string, string>>();
            _viewsInformation = new List<GeometryNodeInformation>();
            _messages = new List<GeometryNodeMessage>();
            _docResInfoList = new List<ResourceNodeInfomation>();
            _errMsgMgr = errMgr;
            _selfDocumentIdentity = null;
        }

        /// <summary>
        /// Upsert a resource node: replace an existing entry with the same BubbleURN, or append if not found.
        /// </summary>
        private void CacheResource(ResourceNodeInfomation resourceNode)
        {
            // Linear upsert: the first entry with an equal BubbleURN is overwritten in place, so
            // it keeps its position in the written resource order and a later report for the same
            // URN wins. A new URN is appended at the end.
            bool replaced = false;
            for (int i = 0; i < _docResInfoList.Count; i++)
            {
                if (_docResInfoList[i].BubbleURN == resourceNode.BubbleURN)
                {
                    _docResInfoList[i] = resourceNode;
                    replaced = true;
                    break;
                }
            }
            if (!replaced)
            {
                _docResInfoList.Add(resourceNode);
            }
        }
        public void Receive(Autodesk.ExtractorUtility.Message msg)
        {
            // Only StatusReportMsg carries file properties; any other message is dropped.
            var statusMsg = msg as StatusReportMsg;
            if (statusMsg == null)
            {
                return;
            }

            // Every handler checks msg.Message against its own kind and returns otherwise, so all
            // of them can be called in turn for each report.
            ProcessDocInfoMsg(statusMsg);
            ProcessDocResInfoMsg(statusMsg);
            ProcessDocResInfoGroupMsg(statusMsg);
            ProcessInitialBubbleInfoMsg(statusMsg);
            ProcessViewInfoMsg(statusMsg);
            ProcessErrorInfoMsg(statusMsg);
            ProcessThumbnailInfoMsg(statusMsg);
            ProcessBubbleInfoMsg(statusMsg);
        }

        private void ProcessDocInfoMsg(StatusReportMsg msg)
        {
            if (msg.Message == DocumentStructureMsg.DOCINFO)
            {
                // Every key/value of the report is appended with no de-duplication, so a second
                // DOCINFO report adds its keys again.
                foreach (var key in msg.FileProps.Keys)
                {
                    _docInfoList.Add(new KeyValuePair<string, string>(key, msg.FileProps[key]));
                }
            }
        }

        private void ProcessDocResInfoMsg(StatusReportMsg msg)
        {
            // Reports without a "value" entry are ignored.
            if (msg.Message == DocumentStructureMsg.DOCRESINFO && msg.FileProps.TryGetValue("value", out var documentResourceStr))
            {
                ResourceNodeInfomation documentResource = ResourceNodeInfomation.JSONParse(documentResourceStr);
                CacheResource(documentResource);

                // The sub-bubble goes to bubble.json in the directory of BubbleURN, and the same
                // directory is announced. If BubbleURN has no directory, SaveSubBubble throws
                // before any announcement, after the resource was already cached.
                if (documentResource.NeedSubBubbleJson)
                {
                    SaveSubBubble(documentResource);
                    NotifyFolderReady(Path.GetDirectoryName(documentResource.BubbleURN));
                }
            }
        }

        private void ProcessDocResInfoGroupMsg(StatusReportMsg msg)
        {
            if (msg.Message == DocumentStructureMsg.DOCRESINFOGROUP && msg.FileProps.TryGetValue("value", out var resourceInfoGroupStr))
            {
                ResourceNodeInformationGroup resourceNodeInfoGroup = JsonSerializer.Parse<ResourceNodeInformationGroup>(resourceInfoGroupStr);
                // A failed parse logs an error and caches nothing.
                if (null == resourceNodeInfoGroup)
                {
                    log.Error("Cannot convert ResourceNodeInformationGroup");
                    return;
                }

                foreach (var resInfo in resourceNodeInfoGroup.InfoList)
                {
                    CacheResource(resInfo);
                }
                // The group's bubble.json is written once, after all members are cached, in the
                // group's DirectoryPath, which is then announced.
                SaveSubBubble(resourceNodeInfoGroup);
                NotifyFolderReady(resourceNodeInfoGroup.DirectoryPath);
            }
        }

        private void ProcessBubbleInfoMsg(StatusReportMsg msg)
        {
            if (msg.Message != DocumentStructureMsg.AECDMBUBBLEINFO)
            {
                return;
            }

            // A missing key leaves the out string null, and that null is passed on to the parser
            // as it is.
            msg.FileProps.TryGetValue("AECDM-BubbleInfo", out var bubbleInfoListStr);
            msg.FileProps.TryGetValue("AECDM-Resource", out var resourceNodeInfoGroupStr);
            var bubbleInfoList = JsonSerializer.Parse<IList<AECDMBubbleNodeInfo>>(bubbleInfoListStr);
            var resourceNodeInfoGroup = JsonSerializer.Parse<ResourceNodeInformationGroup>(resourceNodeInfoGroupStr);
            // The AECDM entries are cast to the base type to match the SaveSubBubble list
            // overload. This handler announces no folder, unlike the other sub-bubble handlers.
            var geoInfoList = bubbleInfoList.Cast<GeometryNodeInformation>().ToList();
            SaveSubBubble(geoInfoList, resourceNodeInfoGroup);
        }

        private void ProcessInitialBubbleInfoMsg(StatusReportMsg msg)
        {
            if (msg.Message != DocumentStructureMsg.INITIALBUBBLEINFO)
            {
                return;
            }

            // Views are appended without checking for duplicates: 3D views first, then 2D, which
            // is the order the skeleton writes their sections in.
            if (msg.FileProps.TryGetValue("view3ds", out var view3dsJson))
            {
                foreach (var v3d in JsonSerializer.Parse<IList<View3DInformation>>(view3dsJson))
                {
                    _viewsInformation.Add(v3d);
                }
            }
            if (msg.FileProps.TryGetValue("view2ds", out var view2dsJson))
            {
                foreach (var v2d in JsonSerializer.Parse<IList<View2DInformation>>(view2dsJson))
                {
                    _viewsInformation.Add(v2d);
                }
            }

            if (msg.FileProps.TryGetValue("databasePath", out var databaseJson))
            {
                // The resource name is the file name without extension, so C:\out\props.db gives
                // "props". These entries bypass CacheResource and start as "inprogress"; a later
                // DOCRESINFO with the same BubbleURN replaces them through CacheResource.
                var databaseInfo = new ResourceNodeInfomation(Path.GetFileNameWithoutExtension(databaseJson), databaseJson, "Autodesk.CloudPlatform.PropertyDatabase", "application/autodesk-db", true);
                databaseInfo.Status = "inprogress";
                _docResInfoList.Add(databaseInfo);
            }
            if (msg.FileProps.TryGetValue("extendedDatabasePath", out var extendedDatabaseStr))
            {
                var extendedDatabaseInfo = new ResourceNodeInfomation(Path.GetFileNameWithoutExtension(extendedDatabaseStr), extendedDatabaseStr, "Autodesk.CloudPlatform.ExtendedPropertyDatabase", "application/autodesk-db", true);
                extendedDatabaseInfo.Status = "inprogress";
                _docResInfoList.Add(extendedDatabaseInfo);
            }
            if (msg.FileProps.TryGetValue("gardeniaModelDataPath", out var gardeniaModelDataPathStr))
            {
                var modelDataInfo = new ResourceNodeInfomation(Path.GetFileNameWithoutExtension(gardeniaModelDataPathStr), gardeniaModelDataPathStr, "Autodesk.GARDENIA.ModelData", "application/json", true)
                { Status = "inprogress" };
                _docResInfoList.Add(modelDataInfo);
            }
            // Capture the SelfDocumentIdentity so it can be written as root-level
            // FileProperties in the output bubble.json.
            if (msg.FileProps.TryGetValue(SelfDocumentIdentity.SectionName, out var selfDocumentIdentityStr)
                && !string.IsNullOrEmpty(selfDocumentIdentityStr))
            {
                // An empty identity value leaves any earlier identity in place. Unparsable content
                // clears it, so no identity properties are written.
                try
                {
                    _selfDocumentIdentity = JsonSerializer.Parse<SelfDocumentIdentity>(selfDocumentIdentityStr);
                }
                catch
                {
                    // Malformed content is non-fatal.
                    _selfDocumentIdentity = null;
                }
            }

            // The thumbnail is optional; passing null makes SaveInitialBubble skip the thumbnail
            // step.
            if (msg.FileProps.TryGetValue("modelThumbnailPath", out var modelThumbnailPathStr))
            {
                CreateInitialBubbleJson(modelThumbnailPathStr);
            }
            else
            {
                CreateInitialBubbleJson(null);
            }
        }

        private void ProcessViewInfoMsg(StatusReportMsg msg)
        {
            if (msg.Message == DocumentStructureMsg.VIEWINFO && msg.FileProps.TryGetValue("value", out var viewInfoStr))
            {
                // A view already known by UniqueId keeps the BubbleNodeId it got from the initial
                // bubble, while every other field comes from the new report. An unknown view is
                // appended.
                var viewInfo = GeometryNodeInformation.JSONParse(viewInfoStr);

                bool gotIt = false;
                for (var i = 0; i < _viewsInformation.Count; ++i)
                {
                    if (_viewsInformation[i].UniqueId == viewInfo.UniqueId)
                    {
                        viewInfo.BubbleNodeId = _viewsInformation[i].BubbleNodeId;
                        _viewsInformation[i] = viewInfo;
                        gotIt = true;
                        break;
                    }
                }
                if (!gotIt)
                {
                    _viewsInformation.Add(viewInfo);
                }
                // The view's sub-bubble is written in the directory of its FilePath before that
                // directory is announced.
                SaveSubBubble(viewInfo);
                NotifyFolderReady(Path.GetDirectoryName(viewInfo.FilePath));
            }
        }

        private void ProcessErrorInfoMsg(StatusReportMsg msg)
        {
            if (msg.Message == DocumentStructureMsg.ERRORINFO && msg.FileProps.TryGetValue("value", out var errorInfoStr))
            {
                var errorInfo = GeometryNodeMessage.JSONParse(errorInfoStr);
                AddMessage(errorInfo);
            }
        }

        private void ProcessThumbnailInfoMsg(StatusReportMsg msg)
        {
            if (msg.Message == DocumentStructureMsg.THUMBNAILINFO && msg.FileProps.TryGetValue("id", out var idStr))
            {
                // long.Parse throws FormatException on a non-numeric id.
                var id = long.Parse(idStr);
                foreach (var vi in _viewsInformation)
                {
                    // Every view with a matching Id gets the thumbnail. An unknown id, or a report
                    // without "thumbnailFile", changes nothing.
                    if (vi.Id == id && msg.FileProps.TryGetValue("thumbnailFile", out var thumbnailFileStr))
                    {
                        vi.ThumbnailFile = thumbnailFileStr;
                    }
                }
            }
        }
        private void NotifyFolderReady(string path)
        {
            // A null or empty path, such as a file name with no directory part, produces no
            // report.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            
            ProgressReporter.ReportMessage(new FolderReadyMessage
            {
                Path = path,
                SubFoldersReady = true,
            });
        }
        /// <summary>
        /// Fill in the values for  initial bubble
        /// </summary>
        /// <param name="modelThumbnailPath">the path of model thumbnail</param>
        public void CreateInitialBubbleJson(string modelThumbnailPath)
        {
            // The skeleton is written first, so it carries the statuses views had before this
            // call. The "waiting" status set below only shows in a later SaveBubble.
            SaveInitialBubble(modelThumbnailPath);

            // After stored the initial bubble.json, set the status of views to waiting for detailed bubble.json generated soon.
            foreach (var viewInfo in _viewsInformation)
            {
                viewInfo.Status = GeometryNodeStatus.waiting;
            }
        }

       /// <summary>
        /// Save the document structure in bubble object model.
        /// </summary>
        /// <param name="modelThumbnailPath">the path of model thumbnail</param>
        public void SaveInitialBubble(string modelThumbnailPath)
        {
            // Merging runs before the lock is taken and changes _messages in place.
            mergeMessages();
            FileReadyMessage msg = new FileReadyMessage();
            lock (lockOnBubbleWritting)
            {
                using (var writer = new DocumentStructureWriter(_rvtPath, _outputPath, SkeletonBubblePath, _errMsgMgr))
                {
                    WriteDocumentInformation(writer);
                    WriteSelfDocumentIdentity(writer);
                    // If several DesignDescription resources exist, the last one's URN is used,
                    // and each is marked "success" before it is written. With none, jsonURN stays
                    // empty and File.Exists returns false, so no file is listed.
                    string jsonURN = string.Empty;
                    foreach (var resourceInfo in _docResInfoList)
                    {
                        if (resourceInfo.Role == "Autodesk.CloudPlatform.DesignDescription")
                        {
                            jsonURN = resourceInfo.BubbleURN;
                            resourceInfo.Status = "success";
                        }
                        writer.addFileResource(resourceInfo, _stagingFoldersRootRoot);
                    }
                    writer.addGeneralMessages(_messages);
                    if (File.Exists(jsonURN))
                    {
                        msg.Files.Add(jsonURN);
                    }
                    if (modelThumbnailPath != null)
                    {
                        // Files returned by the writer for the thumbnail are reported together
                        // with the description file.
                        var files = writer.addModelThumbnail(modelThumbnailPath, _stagingFoldersRootRoot);
                        foreach (var f in files)
                        {
                            msg.Files.Add(f);
                        }
                    }

                    foreach (var viewInfo in _viewsInformation)
                    {
                        if (viewInfo is View3DInformation)
                        {
                            writer.add3dSection(viewInfo as View3DInformation, _stagingFoldersRootRoot);
                        }
                        if (viewInfo is View2DInformation)
                        {
                            writer.add2dSection(viewInfo as View2DInformation, _stagingFoldersRootRoot);
                        }
                    }
                    writer.Close();
                }
            }
            // The FileReadyMessage is logged only when it lists files. The
            // InitialBubbleReadyMessage is always logged, after the lock is released.
            if(msg.Files.Count > 0)
            {
                TranslationWorkerLogger.WriteLog(msg);
            }
            TranslationWorkerLogger.WriteLog(new InitialBubbleReadyMessage { path = SkeletonBubblePath });
        }


        /// <summary>
        /// Save the document structure in bubble object model.
        /// </summary>
        /// <param name="isSuccess">Is the translation success?</param>
        public void SaveBubble(bool isSuccess)
        {
            // Rewrites the same skeleton path as SaveInitialBubble from the current caches. Unlike
            // SaveInitialBubble, it adds no thumbnail, changes no resource status and logs no
            // ready messages.
            mergeMessages();
            lock (lockOnBubbleWritting)
            {
                using (var writer = new DocumentStructureWriter(_rvtPath, _outputPath, SkeletonBubblePath, _errMsgMgr))
                {
                    WriteDocumentInformation(writer);
                    WriteSelfDocumentIdentity(writer);
                    foreach (var resourceInfo in _docResInfoList)
                    {
                        writer.addFileResource(resourceInfo, _stagingFoldersRootRoot);
                    }
                    
                    writer.addGeneralMessages(_messages);

                    foreach (var viewInfo in _viewsInformation)
                    {
                        if (viewInfo is View2DInformation)
                        {
                            writer.add2dSection(viewInfo as View2DInformation, _stagingFoldersRootRoot);
                        }
                        else
                        {
                            if (viewInfo is View3DInformation)
                            {
                                writer.add3dSection(viewInfo as View3DInformation, _stagingFoldersRootRoot);
                            }
                        }
                    }
                    // The root status is changed only on failure; on success the writer's default
                    // is kept.
                    if(!isSuccess)
                    {
                        writer.setRootStatus(false);
                    }
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Write each entry of the captured document information dictionary as a root-level
        /// FileProperty. Nothing is written when the dictionary is empty or the writer
        /// is null.
        /// </summary>
        private void WriteDocumentInformation(DocumentStructureWriter writer)
        {
            // A null writer or an empty property list writes nothing.
            if (writer == null || !_docInfoList.Any())
            {
                return;
            }

            const string category = "Document Information";
            foreach (var info in _docInfoList)
            {
                // Entries with an empty key are skipped; an empty value is still written.
                if (string.IsNullOrEmpty(info.Key))
                {
                    continue;
                }
                writer.addFileProperty(info.Key, info.Value, category);
            }
        }

        /// <summary>
        /// Persist the SelfDocumentIdentity (documentId / instanceId / revitNumberOfSaves)
        /// as root-level FileProperties alongside the document information.
        /// Skips a null identity and empty values.
        /// </summary>
        private void WriteSelfDocumentIdentity(DocumentStructureWriter writer)
        {
            if (writer == null || _selfDocumentIdentity == null)
            {
                return;
            }

            // Identity fields go under their own category, named after the report section, rather
            // than under "Document Information".
            const string category = SelfDocumentIdentity.SectionName;
            if (!string.IsNullOrEmpty(_selfDocumentIdentity.DocumentId))
            {
                writer.addFileProperty("documentId", _selfDocumentIdentity.DocumentId, category);
            }
            if (!string.IsNullOrEmpty(_selfDocumentIdentity.InstanceId))
            {
                writer.addFileProperty("instanceId", _selfDocumentIdentity.InstanceId, category);
            }
            if (_selfDocumentIdentity.RevitNumberOfSaves.HasValue)
            {
                // The save count is passed as a double, so 12 saves are written as 12.0.
                writer.addFileProperty("revitNumberOfSaves",
                    (double)_selfDocumentIdentity.RevitNumberOfSaves.Value,
                    category);
            }
        }

        /// <summary>
        /// Save a 2d/3d view information to bubble.json
        /// </summary>
        /// <param name="vi"></param>
        public void SaveSubBubble(GeometryNodeInformation vi)
        {
            // Path.GetDirectoryName returns null for a null or root path, which is rejected here.
            // C:\out\v1\data.bin gives C:\out\v1\bubble.json.
            string directory = Path.GetDirectoryName(vi.FilePath);
            if (directory == null)
            {
                throw new ArgumentException("The FilePath of the GeometryNodeInformation must not be root or null.", nameof(vi));
            }
            string viewJsonURN = Path.Combine(directory, "bubble.json");

            lock (lockOnBubbleWritting)
            {
                using (var writer = new DocumentStructureWriter(_rvtPath, _outputPath, viewJsonURN, _errMsgMgr))
                {
                    // A view of another subtype still produces a bubble, but with no section.
                    if (vi is View2DInformation)
                    {
                        writer.add2dSection(vi as View2DInformation, _stagingFoldersRootRoot);
                    }
                    if (vi is View3DInformation)
                    {
                        writer.add3dSection(vi as View3DInformation, _stagingFoldersRootRoot);
                    }
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Save a list of 2d or 3d view information to bubble.json
        /// </summary>
        /// <param name="geoInfoList"></param>
        /// <param name="resourceNodeInfoGroup"></param>
        public void SaveSubBubble(IList<GeometryNodeInformation> geoInfoList, ResourceNodeInformationGroup resourceNodeInfoGroup)
        {
            // The group's DirectoryPath is preferred as the target. Otherwise the first view's
            // FilePath is used as a directory itself, without GetDirectoryName, unlike the
            // single-view overload; First() throws InvalidOperationException on an empty list.
            string jsonURN = "";
            if (resourceNodeInfoGroup != null)
            {
                jsonURN = Path.Combine(resourceNodeInfoGroup.DirectoryPath, "bubble.json");
            }
            else if (geoInfoList != null)
            {
                jsonURN = Path.Combine(geoInfoList.First().FilePath, "bubble.json");
            }
            else if(geoInfoList == null && resourceNodeInfoGroup == null)
            {
                return;
            }
            lock (lockOnBubbleWritting)
            {
                using (var writer = new DocumentStructureWriter(_rvtPath, _outputPath, jsonURN, _errMsgMgr))
                {
                    // Only AECDMBubbleNodeInfo entries contribute their messages; other view types
                    // in the list add nothing.
                    foreach (var geoInfo in geoInfoList)
                    {
                        if (geoInfo is AECDMBubbleNodeInfo)
                        {
                            writer.addGeneralMessages(geoInfo.Messages);
                        }
                    }

                    // The whole group is written in one call after the messages.
                    writer.addFileResourceGroup(resourceNodeInfoGroup, _stagingFoldersRootRoot);
                    writer.Close();
                }
            }
        }

        public void SaveSubBubble(ResourceNodeInformationGroup resourceNodeInfoGroup)
        {
            // There is no null check here; the group's DirectoryPath is used as the target folder
            // directly.
            string jsonURN = Path.Combine(resourceNodeInfoGroup.DirectoryPath, "bubble.json");
            lock (lockOnBubbleWritting)
            {
                using (var writer = new DocumentStructureWriter(_rvtPath, _outputPath, jsonURN, _errMsgMgr))
                {
                    writer.addFileResourceGroup(resourceNodeInfoGroup, _stagingFoldersRootRoot);
                    writer.Close();
                }
            }
        }
        /// <summary>
        /// Save a file resource to bubble.json
        /// </summary>
        /// <param name="ri">The file resource</param>
        public void SaveSubBubble(ResourceNodeInfomation ri)
        {
            // Uses the same rule as the view overload: the resource's bubble.json goes in the
            // directory of BubbleURN, and a root or null URN is rejected.
            string directory = Path.GetDirectoryName(ri.BubbleURN);
            if (directory == null)
            {
                throw new ArgumentException("The BubbleURN of the ResourceNodeInfomation must not be root or null.", nameof(ri));
            }
            string jsonURN = Path.Combine(directory, "bubble.json");
            lock (lockOnBubbleWritting)
            {
                using (var writer = new DocumentStructureWriter(_rvtPath, _outputPath, jsonURN, _errMsgMgr))
                {
                    writer.addFileResource(ri, _stagingFoldersRootRoot);
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Add the message to output to the message list.
        /// </summary>
        /// <param name="msg">the message to output.</param>
        public void AddMessage(GeometryNodeMessage msg)
        {
            // A null message is not stored; it is only noted in the debug log.
            if(msg != null) {
                _messages.Add(msg);
            }
            else {
                log.Debug("error to get a null msg.");
            }
        }

        private void mergeMessages()
        {
            // A workaround for combining "implicit geometry skipped" messages.
            var messages = _messages.GroupBy(m => m.Code).Select(g => g).ToList();
            // GroupBy keeps groups in order of each code's first appearance, so rebuilding the
            // list makes messages with the same code adjacent, and otherwise keeps the order.
            _messages.Clear();
            foreach (IGrouping<ErrorCodes, GeometryNodeMessage> group in messages)
            {
                // The first message of each group is the one kept when a group is collapsed.
                var msg = group.First();
                if (group.Key == ErrorCodes.E_IMPLICIT_GEOM_SKIP ||
                    group.Key == ErrorCodes.E_IMPLICIT_SHAPE_SKIP)
                {
                    // Three skip messages with first parameters "Wall", "Door" and "Beam" collapse
                    // into one message whose parameter is "Beam, Door, Wall". Because
                    // SaveInitialBubble and SaveBubble both merge, an already joined parameter is
                    // sorted as one item, so a new "Column" yields "Beam, Door, Wall, Column".
                    var parameters = 
                        group.OrderBy<GeometryNodeMessage, string>(msg => msg.Parameters[0])
                        .Select<GeometryNodeMessage, string>(msg => msg.Parameters[0]);
                    msg.Parameters[0] = string.Join(", ", parameters);
                    _messages.Add(msg);
                }
                else
                {
                    // Messages with any other code are all kept unchanged.
                    _messages.AddRange(group);
                }
            }
        }
    }
}
