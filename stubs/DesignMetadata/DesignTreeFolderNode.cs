// Stand-in for the native design metadata SDK: a folder of the design tree, a node of type "folder" with a name.
namespace autodesk.cloudplatform.designmetadata
{
    public struct DesignTreeFolderNode
    {
        private DesignTreeNode m_node;

        /// <summary>The parent's folder of that name, made when it has none.</summary>
        public static unsafe DesignTreeFolderNode* GetOrAdd(DesignTreeNode* parent, string name)
        {
            var folder = DesignTreeNode.FindChild(parent, "name", name);
            if (folder == null)
            {
                folder = DesignTreeNode.AddChild(parent, "folder");
                DesignTreeNode.SetAttribute(folder, "name", name);
            }
            return (DesignTreeFolderNode*)folder;
        }
    }
}
