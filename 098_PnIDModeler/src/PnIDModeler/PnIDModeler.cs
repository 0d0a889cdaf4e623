using Autodesk.ProcessPower.P360.Data;
using System;
using System.ComponentModel;

namespace PnIDModeler
{
    #region Service Component interface
    /// <summary>
    /// Read-only view of a cloud hub, carrying its id, edition and name.
    /// </summary>
    public interface DocA360Hub
    {
        string A360HubId { get; }
        string Edition { get; }
        string Name { get; }
    }

    /// <summary>
    /// These attributes hide the interface from property grids and IntelliSense. It is still public
    /// and usable.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface DocA360Project
    {
        string Name { get; }
        string Id { get; }
        string A360ProjectId { get; }
        string RootFolderUrn { get; }
        string HubId { get; }
        string HubName { get; }
        string HubEdition { get; }
        string Region { get; }
    }

    /// <summary>
    /// HostProjectId and PlantProjectId come from different systems, so one cannot stand in for the
    /// other when looking up a project.
    /// </summary>
    public interface DocProjectInfo
    {
        public string HostProjectId { get; }     // returns A360 ProjectId in Docs
        public string PlantProjectId { get; }  // returns P360 ProjectGuid in Docs
        public string Name { get; }             // Project Name
        public string RootFolderUrn { get; }   /// Root Folder Urn
    }

    /// <summary>
    ///     Base of all doc item
    /// </summary>
    public interface DocItem
    {
        /// <summary>
        ///     Name of the doc item
        /// </summary>
        public string Name { get; }

        /// <summary>
        ///     True if the doc item is cloaked
        /// </summary>
        public bool IsCloaked { get; }

        /// <summary>
        ///     True if the file is locked by PV admin
        /// </summary>
        public bool IsLocked { get; }

        /// <summary>
        ///     True if file has been moved to recycle bin
        /// </summary>
        public bool StorageDeleted { get; }

    }

    /// <summary>
    ///     File in the vault
    /// </summary>
    public interface DocFile : DocItem
    {
        public bool CheckedOut { get; }
        public string CheckOutMachine { get; }
        public string CheckOutLocalSpec { get; }
        /// <summary>
        /// DateTime is a value type and cannot be null, so an unset time has to be shown by a value
        /// such as default(DateTime).
        /// </summary>
        public DateTime CheckedInTime { get; }
        public string CheckedInBy { get; }
        public string CheckedOutBy { get; }
        public string Comments { get; }
        public DateTime ModDate { get; }
        /// <summary>
        /// Version points to a DocVersion whose Document points back to a DocFile, so following
        /// both links without a stop loops.
        /// </summary>
        public DocVersion Version { get; }
        public string RevisionName { get; }
        public long Size { get; }
    }

    /// <summary>
    /// Version of a file
    /// </summary>
    public interface DocVersion
    {
        /// <summary>
        /// This IsCloaked is declared separately from DocItem.IsCloaked, so a version reports its
        /// own cloaked state.
        /// </summary>
        public string Name { get; }
        public bool IsCloaked { get; }
        public DateTime CreatedTime { get; }
        public string CreatedBy { get; }
        public string Comments { get; }
        public DocFile Document { get; }
    }

    /// <summary>
    ///     Folder in the vault
    /// </summary>
    public interface DocFolder : DocItem
    {
        /// <summary>
        ///     Path (projects/folders/files) to the folder
        /// </summary>
        public string Path { get; }
        public string CreateUserName { get; }
        public DateTime CreateDate { get; }
    }

    #endregion

    /// <summary>
    ///     DocProject Definition
    /// </summary>
    public interface DocProject : DocFile
    {
        /// <summary>
        ///     Gets the project folder.
        /// </summary>
        /// <value>
        ///     The project folder.
        /// </value>
        public DocFolder ProjectFolder { get; }

        /// <summary>
        ///     Unique project Id
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Id { get; }

        /// <summary>
        ///     Unique project Id
        /// </summary>
        public string ProjectId { get; }

        /// <summary>
        ///     Name of the project
        /// </summary>
        public string Name { get; }

        /// <summary>
        ///     Doc Project Description
        /// </summary>
        public string Description { get; }

        /// <summary>
        ///     Get the project property.
        /// </summary>   
        /// <param name="propertName">
        ///     Project Property Name
        /// </param>
        /// <exception>
        ///     Servicing.ServicingNotAvailableException
        /// </exception>
        /// <returns>
        ///     project property if a match is found, otherwise null
        /// </returns>
        public string GetProjectProperty(string propertName);
    }

    /// <summary>
    /// Exposes the ProjectItemInfo that describes a cloud item.
    /// </summary>
    public interface CloudDocItem
    {
        ProjectItemInfo ItemInfo { get; }
    }
}
