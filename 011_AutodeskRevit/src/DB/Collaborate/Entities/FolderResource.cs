/*
 * Wraps a gateway Folder as a tree node whose ID and name come from that folder, while its hub and
 * project are found through the parent chain.
 */
using Autodesk.Gateway.Client.Entities.Generic;

namespace Autodesk.Revit.DB.Collaborate.Entities
{
    public sealed class FolderResource : FolderContentResource
    {
        #region Properties

        public Folder Folder { get; }

        #endregion

        #region Constructors
        public FolderResource(CloudResource parent, Folder folder)
            : base(parent)
        {
            Folder = folder;
        }
        #endregion

        #region Methods
        public override string GetId()
        {
            return Folder.Id;
        }

        public override string GetName()
        {
            return Folder.Name;
        }
        #endregion
    }
}
