using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.ExtractorUtility;
using autodesk.cloudplatform.designmetadata;
using Newtonsoft.Json.Linq;

namespace ExtractorToolkitInterop
{
    /// <summary>
    /// The design tree the writer builds: the document's properties, resources and messages on the root, the 3D views
    /// in a root folder, the 2D views in a root folder of their own (sheets in it, other views in a folder of their
    /// view type). A file that exists is opened and its nodes updated, so a node keeps what an earlier write gave it.
    /// </summary>
    public partial class DocumentStructureWriter
    {
        private const string Views3DFolderName = "3D Views";
        private const string Views2DFolderName = "2D Views";

        private int m_trimLength;

        private unsafe void initialize(string srcfilename, string outputPath, string dmdfilename, IMessageCodeGetter msgGetter)
        {
            m_msgGetter = msgGetter;
            m_outputPath = outputPath;
            m_dmd = DesignMetadata.Open(dmdfilename);
            m_rootFolderMap = std.ce.Create();
            m_viewTypeFolderMap = std.ce.Create();
            var root = (DesignTreeNode*)m_dmd;
            DesignTreeNode.SetAttribute(root, "name", Path.GetFileName(srcfilename));
            // A new tree succeeds until setRootStatus says otherwise.
            if (DesignTreeNode.GetAttribute(root, "status") == null)
            {
                DesignTreeNode.SetAttribute(root, "status", "success");
            }
        }

        /// <summary>
        /// Adds a document property (a string value) on the root, in its category.
        /// </summary>
        public void addFileProperty(string name, string value, string category)
        {
            unsafe
            {
                DesignTreeNode.SetProperty((DesignTreeNode*)m_dmd, category, name, value);
            }
        }

        /// <summary>
        /// Adds a document property (a number) on the root, in its category.
        /// </summary>
        public void addFileProperty(string name, double value, string category)
        {
            unsafe
            {
                DesignTreeNode.SetProperty((DesignTreeNode*)m_dmd, category, name, value);
            }
        }

        /// <summary>
        /// Marks the whole extraction failed (or succeeded).
        /// </summary>
        public void setRootStatus(bool success)
        {
            unsafe
            {
                DesignTreeNode.SetAttribute((DesignTreeNode*)m_dmd, "status", success ? "success" : "failed");
            }
        }

        /// <summary>
        /// Adds or updates a 3D view's geometry node under the 3D views folder.
        /// </summary>
        public void add3dSection(View3DInformation viewInformation, string outputFolder)
        {
            unsafe
            {
                m_trimLength = TrimLength(outputFolder);
                var folder = GetOrCreateRootFolder(Views3DFolderName);
                var node = GetOrCreateViewNode((DesignTreeNode*)folder, viewInformation, "3d", out bool isInitialBubble);
                addPhaseAndViewSets(isInitialBubble, viewInformation, node);
                addGraphics(node, viewInformation, "application/autodesk-svf");
                if (viewInformation.Cameras.Any())
                {
                    var camera = viewInformation.Cameras.First();
                    DesignTreeNode.SetAttribute(node, "camera", new double[]
                    {
                        camera.CameraPosition.x, camera.CameraPosition.y, camera.CameraPosition.z,
                        camera.CameraTarget.x, camera.CameraTarget.y, camera.CameraTarget.z,
                        camera.UpDirection.x, camera.UpDirection.y, camera.UpDirection.z,
                        camera.AspectRatio, camera.FOV, camera.OrthoHeight, camera.IsPerspective ? 0 : 1
                    });
                }
                if (viewInformation.SectionBox.Count == 6)
                {
                    DesignTreeNode.SetAttribute(node, "sectionBox", viewInformation.SectionBox);
                }
                DesignTreeNode.SetAttribute(node, "isMasterView", viewInformation.IsMasterView);
            }
        }

        /// <summary>
        /// Adds or updates a 2D view's geometry node: a sheet in the 2D views folder, another view in the folder of
        /// its view type (and its sub-folder) there.
        /// </summary>
        public void add2dSection(View2DInformation viewInformation, string outputFolder)
        {
            unsafe
            {
                m_trimLength = TrimLength(outputFolder);
                var folder = GetOrCreateViewTypeFolder(Views2DFolderName, viewInformation.ViewType.ToString(), viewInformation.ViewType,
                    viewInformation.SubFolderName);
                var node = GetOrCreateViewNode((DesignTreeNode*)folder, viewInformation, "2d", out bool isInitialBubble);
                addPhaseAndViewSets(isInitialBubble, viewInformation, node);
                addGraphics(node, viewInformation, "application/autodesk-f2d");
                if (viewInformation.BBox != null)
                {
                    DesignTreeNode.SetAttribute(node, "viewbox", viewInformation.BBox);
                }
                if (!string.IsNullOrEmpty(viewInformation.LevelName))
                {
                    DesignTreeNode.SetAttribute(node, "level", viewInformation.LevelName);
                }
            }
        }

        private static int TrimLength(string outputFolder)
        {
            if (outputFolder.EndsWith(@"\") || outputFolder.EndsWith("/"))
                outputFolder = outputFolder.Substring(0, outputFolder.Length - 1);
            return outputFolder.Length;
        }

        /// <summary>
        /// A path below the output folder, relative to it, with forward slashes.
        /// </summary>
        private static string RelativeUrn(string path, int trimlength)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            var relative = path.Length > trimlength ? path.Substring(trimlength).TrimStart('\\', '/') : path;
            return relative.Replace('\\', '/');
        }

        /// <summary>
        /// The view's node in the folder, found by its bubble node id; a view seen for the first time gets a node
        /// (and keeps its id for the writes after).
        /// </summary>
        private unsafe DesignTreeNode* GetOrCreateViewNode(DesignTreeNode* folder, GeometryNodeInformation viewInformation, string role,
            out bool isInitialBubble)
        {
            if (string.IsNullOrEmpty(viewInformation.BubbleNodeId))
            {
                viewInformation.BubbleNodeId = string.IsNullOrEmpty(viewInformation.UniqueId) ? Guid.NewGuid().ToString() : viewInformation.UniqueId;
            }
            var node = DesignTreeNode.FindChild(folder, "guid", viewInformation.BubbleNodeId);
            isInitialBubble = node == null;
            if (isInitialBubble)
            {
                node = DesignTreeNode.AddChild(folder, "geometry");
                DesignTreeNode.SetAttribute(node, "guid", viewInformation.BubbleNodeId);
                DesignTreeNode.SetAttribute(node, "role", role);
            }
            DesignTreeNode.SetAttribute(node, "name", viewInformation.ViewName);
            DesignTreeNode.SetAttribute(node, "viewableID", viewInformation.UniqueId);
            DesignTreeNode.SetAttribute(node, "status", GeometryNodeInformation.GetStatusAsString(viewInformation.Status));
            addMessages(node, viewInformation.Messages);
            return node;
        }

        private unsafe void addGraphics(DesignTreeNode* node, GeometryNodeInformation viewInformation, string mime)
        {
            if (!string.IsNullOrEmpty(viewInformation.FilePath))
            {
                addResource(node, new ResourceNodeInfomation(viewInformation.ViewName, viewInformation.FilePath, "graphics", mime, false)
                    { Status = GeometryNodeInformation.GetStatusAsString(viewInformation.Status) }, m_trimLength);
            }
            if (!string.IsNullOrEmpty(viewInformation.ThumbnailFile))
            {
                addThumbnail(viewInformation.ThumbnailFile, node, m_trimLength);
            }
        }

        private unsafe void addPhaseForViewable(GeometryNodeInformation viewInformation, DesignTreeNode* node)
        {
            if (viewInformation.PhaseNames != null)
                DesignTreeNode.SetAttribute(node, "phaseNames", viewInformation.PhaseNames);
            if (viewInformation.PhaseIds != null)
                DesignTreeNode.SetAttribute(node, "phaseIds", viewInformation.PhaseIds);
        }

        private unsafe void addViewSetsForViewable(GeometryNodeInformation viewInformation, DesignTreeNode* node)
        {
            if (viewInformation.ViewSets != null)
                DesignTreeNode.SetAttribute(node, "viewSets", viewInformation.ViewSets);
        }

        /// <summary>
        /// The node's messages, each with its text from the message codes (the message's parameters filled in).
        /// </summary>
        private unsafe void addMessages(DesignTreeNode* node, IList<GeometryNodeMessage> messages)
        {
            DesignTreeNode.SetMessages(node, (messages ?? new List<GeometryNodeMessage>()).Select(m =>
            {
                var code = m.Code.ToString();
                var text = m_msgGetter?.getMessage(code) ?? string.Empty;
                if (m.Parameters.Count > 0)
                {
                    try
                    {
                        text = string.Format(text, m.Parameters.Cast<object>().ToArray());
                    }
                    catch (FormatException)
                    {
                    }
                }
                return (m.Type.ToString().ToLowerInvariant(), code, text);
            }).ToList());
        }

        private unsafe void addResource(DesignTreeNode* node, ResourceNodeInfomation resInfo, string outputFolder)
        {
            addResource(node, resInfo, TrimLength(outputFolder));
        }

        /// <summary>
        /// A resource node (found again by its URN) under the node.
        /// </summary>
        private unsafe void addResource(DesignTreeNode* node, ResourceNodeInfomation resInfo, int trimlength)
        {
            var urn = RelativeUrn(resInfo.BubbleURN, trimlength);
            var resource = DesignTreeNode.FindChild(node, "urn", urn);
            if (resource == null)
            {
                resource = DesignTreeNode.AddChild(node, "resource");
                DesignTreeNode.SetAttribute(resource, "urn", urn);
            }
            DesignTreeNode.SetAttribute(resource, "name", resInfo.URN);
            DesignTreeNode.SetAttribute(resource, "role", resInfo.Role);
            DesignTreeNode.SetAttribute(resource, "mime", resInfo.MineType);
            if (resInfo.Status != null)
            {
                DesignTreeNode.SetAttribute(resource, "status", resInfo.Status);
            }
        }

        /// <summary>
        /// The thumbnail of a size factor (the image itself at 1, "name-2x.png" beside it at 2 ...) as a resource node,
        /// when its file is there; gives the file, else null.
        /// </summary>
        private unsafe string addThumbnailNode(string thumbnail, DesignTreeNode* dtn, int trimlength, int factor)
        {
            var file = factor == 1 ? thumbnail
                : Path.Combine(Path.GetDirectoryName(thumbnail) ?? string.Empty, $"{Path.GetFileNameWithoutExtension(thumbnail)}-{factor}x{Path.GetExtension(thumbnail)}");
            if (!File.Exists(file))
            {
                return null;
            }
            var urn = RelativeUrn(file, trimlength);
            var resource = DesignTreeNode.FindChild(dtn, "urn", urn);
            if (resource == null)
            {
                resource = DesignTreeNode.AddChild(dtn, "resource");
                DesignTreeNode.SetAttribute(resource, "urn", urn);
            }
            DesignTreeNode.SetAttribute(resource, "role", "thumbnail");
            DesignTreeNode.SetAttribute(resource, "mime", "image/png");
            DesignTreeNode.SetAttribute(resource, "resolution", new double[] { 100 * factor, 100 * factor });
            return file;
        }

        private unsafe DesignTreeFolderNode* GetOrCreateRootFolder(string rootFolderName)
        {
            var folder = std.ce.Find(m_rootFolderMap, rootFolderName);
            if (folder == null)
            {
                folder = DesignTreeFolderNode.GetOrAdd((DesignTreeNode*)m_dmd, rootFolderName);
                std.ce.Insert(m_rootFolderMap, rootFolderName, folder);
            }
            return folder;
        }

        private unsafe DesignTreeFolderNode* CreateViewTypeFolder(string folderName, DesignTreeFolderNode* parent)
        {
            return DesignTreeFolderNode.GetOrAdd((DesignTreeNode*)parent, folderName);
        }

        private unsafe DesignTreeFolderNode* GetCachedViewTypeFolder(string viewTypeFolderName, string subFolderName)
        {
            return std.ce.Find(m_viewTypeFolderMap, viewTypeFolderName + "/" + subFolderName);
        }

        private unsafe void CacheViewTypeFolder(string viewTypeFolderName, string subFolderName, DesignTreeFolderNode* folderNode)
        {
            std.ce.Insert(m_viewTypeFolderMap, viewTypeFolderName + "/" + subFolderName, folderNode);
        }

        private unsafe void DMDFileClose(DesignMetadata* dmd)
        {
            DesignMetadata.Save(dmd);
        }

        private unsafe void ReleaseNativeResources()
        {
            if (m_dmd != null)
            {
                DesignMetadata.Release(m_dmd);
                m_dmd = null;
            }
            if (m_rootFolderMap != null)
            {
                std.ce.Destroy(m_rootFolderMap);
                m_rootFolderMap = null;
            }
            if (m_viewTypeFolderMap != null)
            {
                std.ce.Destroy(m_viewTypeFolderMap);
                m_viewTypeFolderMap = null;
            }
        }
    }
}
