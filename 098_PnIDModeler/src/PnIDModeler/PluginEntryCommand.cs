/*
 * Adapters that present cloud service records through the document interfaces. CloudDocFolder
 * wraps a ProjectItemInfo, and CloudDocProject wraps a ProjectInfo together with its region. Both
 * read each property live from the wrapped record and return fixed values where the record has no
 * such field, such as not locked, not cloaked and not deleted. Nullable server times are converted
 * to local DateTime. CloudDocProject is the type DownloadPlantItem receives for its Region and
 * ProjectInfo.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Analysis;
using System;
using System.Windows;
using Autodesk.ProcessPower.ProjectManagerUI;
using System.Collections.Generic;
using System.Windows.Controls;
using System.IO;
using System.Windows.Threading;

/// <summary>
/// Process power plugins.
/// </summary>
namespace PnIDModeler
{
    public class CloudDocFolder : DocFolder, DocItem, CloudDocItem
    {
        Autodesk.ProcessPower.P360.Data.ProjectItemInfo m_pinfo;

        /// <summary>
        /// pinfo may be null, and every getter then returns a default instead of throwing;
        /// CloudDocProject.ProjectFolder builds its empty folder this way.
        /// </summary>
        internal CloudDocFolder(Autodesk.ProcessPower.P360.Data.ProjectItemInfo pinfo)
        {
            m_pinfo = pinfo;
        }
        public DateTime CreateDate { 
            get {
                if (m_pinfo != null)
                {
                    return m_pinfo.CreatedAt.LocalDateTime;
                }
                else
                    return DateTime.UtcNow;
            }
        }
        public string CreateUserName { 
            get {
                if (m_pinfo != null)
                {
                    return m_pinfo.Creator;
                }
                else
                    return string.Empty;
            }
        }
        public string Path { 
            get {
                if (m_pinfo != null)
                {
                    return m_pinfo.Name;
                }
                else
                    return string.Empty;
            }
        }
        public bool IsCloaked { 
            get { 
                return false;
            }
        }
        public bool IsLocked { 
            get {
                return false;
            }
        }
        /// <summary>
        /// Path is the item name as stored, while Name drops the extension, so 'Unit1.xml' gives
        /// 'Unit1'.
        /// </summary>
        public string Name { 
            get {
                if (m_pinfo != null)
                {
                    return System.IO.Path.GetFileNameWithoutExtension(m_pinfo.Name);
                } else
                    return string.Empty;
            }
        }
        public virtual Autodesk.ProcessPower.P360.Data.ProjectItemInfo ItemInfo
        {
            get { return m_pinfo; }
        }
        public bool StorageDeleted { get { return false; } }
    }

    public class CloudDocProject : DocProject, DocFile, DocItem
    {
        Autodesk.ProcessPower.P360.Data.ProjectInfo m_pinfo;
        /// <summary>
        /// The constructor does not check pinfo. Apart from Region and the fixed-value members,
        /// every getter dereferences it, so a null pinfo makes them throw NullReferenceException.
        /// </summary>
        internal CloudDocProject(string region, Autodesk.ProcessPower.P360.Data.ProjectInfo pinfo)
        {
            Region = region;
            m_pinfo = pinfo;
        }

        public string Region { get; set; }
        public string Id { get { return m_pinfo.Id; } }
        /// <summary>
        /// Prefers the A360 link when one is present and non-empty, and otherwise falls back to the
        /// plant Id. GetProjectProperty returns this same value.
        /// </summary>
        public string ProjectId { get {
                if (m_pinfo.A360_Link == null || string.IsNullOrEmpty(m_pinfo.A360_Link.Link))
                {
                    return m_pinfo.Id;
                }
                return m_pinfo.A360_Link.Link;
            } }
        public string Description { get { return m_pinfo.Description; } }
        public string Name { get { return m_pinfo.Name; } }
        /// <summary>
        /// Returns a new empty folder on every read, so two reads give different objects.
        /// </summary>
        public DocFolder ProjectFolder { get { return new CloudDocFolder(null); } }
        public string CheckOutLocalSpec { get { return string.Empty; } }
        public string CheckOutMachine { get { return string.Empty; } }
        public string CheckedInBy { get { return m_pinfo.CheckedInBy; } }
        public DateTime CheckedInTime
        {
            // A null CheckedInAt gives default(DateTimeOffset), which is DateTimeOffset.MinValue,
            // and that is then converted to local time.
            get { return m_pinfo.CheckedInAt.GetValueOrDefault().LocalDateTime; }
        }
        public bool CheckedOut
        {
            // A project counts as checked out only when CheckedOutBy holds a non-empty name; null
            // or empty reads as not checked out.
            get { return !string.IsNullOrEmpty(m_pinfo.CheckedOutBy); }
        }
        public string CheckedOutBy
        {
            get { return m_pinfo.CheckedOutBy; }
        }
        public string Comments
        {
            get { return m_pinfo.Comments; ; }
        }
        public DateTime ModDate
        {
            get { return m_pinfo.ModifiedAt.GetValueOrDefault().LocalDateTime; }
        }
        public string RevisionName
        {
            get { return string.Empty; }
        }
        public long Size
        {
            get { return 0; }
        }
        public DocVersion Version
        {
            get { return null; }
        }
        public bool IsCloaked
        {
            get { return false; }
        }
        public bool IsLocked
        {
            get { return false; }
        }
        public Autodesk.ProcessPower.P360.Data.ProjectInfo ProjectInfo { 
            get { return m_pinfo; }
        }

        public bool StorageDeleted { get { return false; } }
        public string BackupId { get { return m_pinfo.BackupId; } }

        /// <summary>
        /// propertyName is not consulted: every call returns ProjectId, and the catch only
        /// rethrows.
        /// </summary>
        public string GetProjectProperty(string propertyName)
        {
            try
            {
                return ProjectId;
            }
            catch (Exception e)
            {
                throw;
            }
        }

    }
}
