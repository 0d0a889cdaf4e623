/*
 * Holds one linked Navisworks file as a row of bindable state, mostly dependency properties that
 * call GetValue and SetValue. Setting Status also rewrites StatusMessage, and setting
 * FileSizeBytes rewrites FileSize. Row ids come from two shared static counters: constructors hand
 * out negative ids, and InitializeId hands out non-negative ones. A separate comparer treats two
 * links as equal when their SavedPath strings match.
 */
using System.Collections.Generic;
using System.Windows;

using Autodesk.Revit.WPFFramework;
using Autodesk.CoordinationModelDB;

namespace Autodesk.CoordinationModelUI
{
    /// <summary>
    /// Single link in navisworksLinkComposite object 
    /// </summary>
    public class NavisworksLink : ViewModel, INavisworksLinkStatus
    {
        #region Dependency properties
        public static readonly DependencyProperty LinkNameProperty =
            DependencyProperty.Register("LinkName", typeof(string), typeof(NavisworksLink));
        public string LinkName
        {
            get => (string)GetValue(LinkNameProperty);
            set => SetValue(LinkNameProperty, value);
        }

        public static readonly DependencyProperty SavedPathProperty =
            DependencyProperty.Register("SavedPath", typeof(string), typeof(NavisworksLink));
        public string SavedPath
        {
            get => (string)GetValue(SavedPathProperty);
            set => SetValue(SavedPathProperty, value);
        }
        public static readonly DependencyProperty SavedPathTypeProperty =
            DependencyProperty.Register("SavedPathType", typeof(NavisworksLinkPathType), typeof(NavisworksLink));
        public NavisworksLinkPathType SavedPathType
        {
            get => (NavisworksLinkPathType)GetValue(SavedPathTypeProperty);
            set => SetValue(SavedPathTypeProperty, value);
        }

        public static readonly DependencyProperty InstancesCountProperty =
            DependencyProperty.Register("InstancesCount", typeof(int), typeof(NavisworksLink));
        public int InstancesCount
        {
            get => (int)GetValue(InstancesCountProperty);
            set => SetValue(InstancesCountProperty, value);
        }
        /// <summary>
        /// These two are plain auto-properties rather than dependency properties, so assigning them
        /// does not go through SetValue.
        /// </summary>
        public string AbsolutePath { get; set; }
        public NavisworksLinkPositionType Positioning { get; set; }
        /// <summary>
        /// Stores the raw byte count and then refreshes the displayed FileSize text from it.
        /// </summary>
        public long FileSizeBytes
        {
            get => m_fileSizeBytes;
            set
            {
                m_fileSizeBytes = value;
                SetFormattedSize(value);
            }
        }

        /// <summary>
        /// Divides by 1048576 (2^20) to get megabytes; "0.#" keeps at most one decimal and drops a
        /// trailing zero. For example, 1,572,864 bytes gives "1.5" and 5,242,880 gives "5", each
        /// followed by a space and the localized unit. This does not touch m_fileSizeBytes, so
        /// calling it directly leaves FileSizeBytes unchanged.
        /// </summary>
        public void SetFormattedSize(long fileSizeBytes)
        {
            FileSize = string.Format("{0:0.#}", fileSizeBytes / (double)1048576) + " " +
                    Autodesk.CoordinationModelUI.Properties.Resources.String_Megabytes;
        }

        /// <summary>
        /// The value is kept in a plain field, and each assignment recomputes StatusMessage. Any
        /// enum value without its own case shows the not-found text.
        /// </summary>
        public NavisworksLinkStatusType Status
        {
            get => m_status;
            set
            {
                m_status = value;
                switch (m_status)
                {
                    case NavisworksLinkStatusType.NotFound: StatusMessage = Autodesk.CoordinationModelUI.Properties.Resources.String_LinkStatusNotFound; break;
                    case NavisworksLinkStatusType.Found: StatusMessage = Autodesk.CoordinationModelUI.Properties.Resources.String_LinkStatusFound; break;
                    case NavisworksLinkStatusType.Loaded: StatusMessage = Autodesk.CoordinationModelUI.Properties.Resources.String_LinkStatusLoaded; break;
                    case NavisworksLinkStatusType.Unloaded: StatusMessage = Autodesk.CoordinationModelUI.Properties.Resources.String_LinkStatusUnloaded; break;
                    case NavisworksLinkStatusType.ErrorOpeningFile: StatusMessage = Autodesk.CoordinationModelUI.Properties.Resources.String_LinkStatusErrorOpeningFile; break;
                    default: StatusMessage = Autodesk.CoordinationModelUI.Properties.Resources.String_LinkStatusNotFound; break;
                }
            }
        }

        public static readonly DependencyProperty StatusMessageProperty =
            DependencyProperty.Register("StatusMessage", typeof(string), typeof(NavisworksLink));
        /// <summary>
        /// The setter is private, so only the Status setter and the constructors can change this
        /// text.
        /// </summary>
        public string StatusMessage
        {
            get => (string)GetValue(StatusMessageProperty);
            private set => SetValue(StatusMessageProperty, value);
        }

        /// <summary>
        /// Registered under the name "Size" although the wrapper property is FileSize, so the two
        /// names must be kept apart when renaming.
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size", typeof(string), typeof(NavisworksLink));
        public string FileSize
        {
            get => (string)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public static readonly DependencyProperty IsPathTypeEditableProperty =
            DependencyProperty.Register("IsPathTypeEditable", typeof(bool), typeof(NavisworksLink));
        public bool IsPathTypeEditable
        {
            get => (bool)GetValue(IsPathTypeEditableProperty);
            set => SetValue(IsPathTypeEditableProperty, value);
        }

        public static readonly DependencyProperty IdProperty =
            DependencyProperty.Register("Id", typeof(int), typeof(NavisworksLink));
        public int Id
        {
            get => (int)GetValue(IdProperty);
            set => SetValue(IdProperty, value);
        }
        #endregion

        /// <summary>
        /// Produces "Row_" plus the Id, e.g. "Row_3" after InitializeId, or "Row_-2" for a link
        /// that has not had it called.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Row_{0}", Id);
        }

        /// <summary>
        /// Takes the next value of a counter shared by all instances, starting at 0, so successive
        /// calls across all links give 0, 1, 2 and so on. Calling it again on the same link assigns
        /// a new id.
        /// </summary>
        public void InitializeId()
        {
            Id = s_linkId++;
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="other">navisworkslink object to copy</param>
        public NavisworksLink(NavisworksLink other)
        {
            LinkName = other.LinkName;
            SavedPath = other.SavedPath;
            SavedPathType = other.SavedPathType;
            AbsolutePath = other.AbsolutePath;
            // Backing fields are copied directly, and StatusMessage and FileSize are copied as
            // text, so the Status and FileSizeBytes setters never run and nothing is recomputed.
            m_fileSizeBytes = other.m_fileSizeBytes;
            m_status = other.m_status;
            StatusMessage = other.StatusMessage;
            FileSize = other.FileSize;
            IsPathTypeEditable = other.IsPathTypeEditable;
            // The Id is not copied: the copy gets a fresh negative id of its own.
            Id = s_uninitLinkId--;
            Positioning = other.Positioning;
            InstancesCount = other.InstancesCount;
        }

        /// <summary>
        /// parameterless constructor
        /// </summary>
        public NavisworksLink()
        {
            LinkName = "";
            SavedPath = "";
            SavedPathType = NavisworksLinkPathType.Absolute;
            AbsolutePath = "";
            m_fileSizeBytes = 0;
            m_status = NavisworksLinkStatusType.NotFound;
            StatusMessage = Autodesk.CoordinationModelUI.Properties.Resources.String_LinkStatusNotFound;
            // The default size text is "0", unlike the formatted megabyte text that
            // SetFormattedSize writes.
            FileSize = "0";
            IsPathTypeEditable = false;
            Positioning = NavisworksLinkPositionType.Auto_Shared_Coordinates;
            // The first link built without InitializeId gets -1 and the next gets -2, so a
            // negative id marks a row not yet given a real id.
            Id = s_uninitLinkId--;
            InstancesCount = 0;
        }

        #region member variables
        private long m_fileSizeBytes;
        private NavisworksLinkStatusType m_status;
        /// <summary>
        /// One counter runs downward from -1 and the other upward from 0, so ids from the two
        /// counters never coincide.
        /// </summary>
        private static int s_uninitLinkId = -1;
        private static int s_linkId = 0;
        #endregion
    }

    /// <summary>
    /// Equality comparer for NavisworksLink specified by saved path.
    /// </summary>
    public class NavisworksLinkSavedPathEqualityComparer : EqualityComparer<NavisworksLink>
    {
        public override bool Equals(NavisworksLink x, NavisworksLink y)
        {
            // This is an exact, case-sensitive string comparison with no path normalization, so
            // "a.nwd" and "A.nwd", or a relative and an absolute form of the same file, count as
            // different links.
            if (x.SavedPath == y.SavedPath)
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode(NavisworksLink obj)
        {
            // The hash comes from SavedPath alone, which keeps it consistent with Equals for use
            // in sets and dictionaries.
            return obj.SavedPath.GetHashCode();
        }
    }
}
