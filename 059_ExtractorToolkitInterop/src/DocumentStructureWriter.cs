using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics.Contracts;
using Autodesk.ExtractorUtility;
using autodesk.cloudplatform.designmetadata;

namespace ExtractorToolkitInterop
{
    /// <summary>
    /// The wrapper class for marshalling calls with the Autodesk Extraction SDK Design Metadata Description stream
    /// </summary>
    public partial class DocumentStructureWriter : IDisposable
    {
        /// <summary>
        /// Native design metadata root; the methods below cast it to a DesignTreeNode to attach
        /// children.
        /// </summary>
        private unsafe DesignMetadata* m_dmd;
        /// <summary>
        /// Native caches of created folders, so each root and view type folder is created only
        /// once.
        /// </summary>
        private unsafe std.ce* m_rootFolderMap;
        private unsafe std.ce* m_viewTypeFolderMap;
        private IMessageCodeGetter m_msgGetter;
        private string m_outputPath;

        /// <summary>
        /// Constructor with DMD file and a translated file.
        /// </summary>
        /// <param name="srcfilename"> The name of a file from which the data will be translated <see cref="DocumentStructureWriter"/>.</param>
        /// <param name="outputPath">The path where the child DMD node(s) will be written</param>
        /// <param name="dmdfilename"> The name of the resulting DMD file name <see cref="DocumentStructureWriter"/>.</param>
        public DocumentStructureWriter(string srcfilename, string outputPath, string dmdfilename, IMessageCodeGetter msgGetter)
        {
            initialize(srcfilename, outputPath, dmdfilename, msgGetter);
        }

        /// <summary>
        /// Add possible message(s) to the current Design Tree Node's list
        /// </summary>
        /// <param name="messages">The messages to add</param>
        public void addGeneralMessages(System.Collections.Generic.IList<GeometryNodeMessage> messages)
        {
            unsafe {
                // General messages attach to the root node itself, not to a folder.
                addMessages((DesignTreeNode*)m_dmd, messages);
            }
        }


        public void addFileResource(ResourceNodeInfomation resInfo, string outputFolder)
        {
            unsafe {
                addResource((DesignTreeNode*)m_dmd, resInfo, outputFolder);
            }
        }


        public void addFileResourceGroup(ResourceNodeInformationGroup infoGroup, string outputFolder)
        {
            // Every entry is added under the root; the group's DirectoryPath is not used here.
            foreach (var resInfo in infoGroup.InfoList)
            {
                unsafe {
                    addResource((DesignTreeNode*)m_dmd, resInfo, outputFolder);
                }
            }
        }

        /// <summary>
        /// Adds thumbnail images on the root dtn element
        /// Returns the messages produced while adding them
        /// </summary>
        public List<string> addModelThumbnail(string imagePath, string outputFolder)
        {
            unsafe {
                // One trailing separator is removed, so "out\" and "out" give the same length.
                // Only the length is passed on, as the number of characters trimmed from paths.
                if (outputFolder.EndsWith(@"\") || outputFolder.EndsWith("/"))
                    outputFolder = outputFolder.Substring(0, outputFolder.Length - 1);

                return addThumbnail(imagePath, (DesignTreeNode*)this.m_dmd, outputFolder.Length);
            }
        }

        /// <summary>
        /// Closes the DMD file
        /// </summary>
        public void Close()
        {
            unsafe {
                // Close and Dispose are separate; callers that need the file finished must call
                // Close.
                DMDFileClose(this.m_dmd);
            }
        }

        /// <summary>
        /// Releases the native resources held by this writer
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Dispose has already freed native resources, so finalization is skipped.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Native resources are released only on the explicit Dispose path; a finalizer call
            // with false frees nothing.
            if (disposing)
                ReleaseNativeResources();
        }

        #region Implementation
        /// <summary>
        /// Order matters: root first, then view type folder under it, then optional subfolder under
        /// that. Each parent must exist before its child.
        /// </summary>
        unsafe DesignTreeFolderNode* GetOrCreateViewTypeFolder(
            string rootFolderName,
            string viewTypeFolderName,
            ViewType viewType,
            string subFolderName)
        {
            // Step 1) Create the root folder if needed.
            var rootFolderNode = this.GetOrCreateRootFolder(rootFolderName);

            // If this is a sheet node then return the root folder as view type
            if (viewType.Equals(ViewType.DrawingSheet))
                return rootFolderNode;

            // Step 2) Create the view type folder if needed.
            var viewTypeFolderNode = this.GetCachedViewTypeFolder(viewTypeFolderName, string.Empty);
            if (viewTypeFolderNode == null)
            {
                viewTypeFolderNode = this.CreateViewTypeFolder(viewTypeFolderName, rootFolderNode);
                this.CacheViewTypeFolder(viewTypeFolderName, string.Empty, viewTypeFolderNode);
            }

            // Step 3) Create the subfolder if neeed.
            if (!string.IsNullOrEmpty(subFolderName))
            {
                // Subfolders are keyed by view type and subfolder name, so equal subfolder names
                // under different view types stay distinct.
                var subFolderNode = this.GetCachedViewTypeFolder(viewTypeFolderName, subFolderName);
                if (subFolderNode == null)
                {
                    subFolderNode = this.CreateViewTypeFolder(subFolderName, viewTypeFolderNode);
                    this.CacheViewTypeFolder(viewTypeFolderName, subFolderName, subFolderNode);
                }
                return subFolderNode;
            }
            else
            {
                return viewTypeFolderNode;
            }
        }

        unsafe DesignTreeFolderNode* GetCachedViewTypeFolder(string folderName)
        {
            return this.GetCachedViewTypeFolder(folderName, string.Empty);
        }

        unsafe void CacheViewTypeFolder(string folderName, DesignTreeFolderNode* folderNode)
        {
            this.CacheViewTypeFolder(folderName, string.Empty, folderNode);
        }

        /// <summary>
        /// Adds one node per size factor 1, 2 and 4, in that order. Null results are left out, so
        /// the list holds only real messages. A null or empty path gives an empty list.
        /// </summary>
        unsafe List<string> addThumbnail(string thumbnail, DesignTreeNode* dtn, int trimlength)
        {
            List<string> thumbnailMsgs = new List<string>();
            if (String.IsNullOrEmpty(thumbnail) == false)
            {
                var thumbMsg1 = addThumbnailNode(thumbnail, dtn, trimlength, 1);
                if (thumbMsg1 != null)
                    thumbnailMsgs.Add(thumbMsg1);

                var thumbMsg2 = addThumbnailNode(thumbnail, dtn, trimlength, 2);
                if (thumbMsg2 != null)
                    thumbnailMsgs.Add(thumbMsg2);

                var thumbMsg4 = addThumbnailNode(thumbnail, dtn, trimlength, 4);
                if (thumbMsg4 != null)
                    thumbnailMsgs.Add(thumbMsg4);
            }

            return thumbnailMsgs;
        }

        unsafe void addPhaseAndViewSets([MarshalAs(UnmanagedType.U1)] bool isInitialBubble, GeometryNodeInformation viewInformation, DesignTreeNode *node)
        {
            // Phases and view sets are only added on the initial bubble; later passes leave the
            // node alone.
            if (isInitialBubble)
            {
                addPhaseForViewable(viewInformation, node);
                addViewSetsForViewable(viewInformation, node);
            }
        }
        #endregion // Implementation
    } // class DocumentStructureWriter
} // namespace
