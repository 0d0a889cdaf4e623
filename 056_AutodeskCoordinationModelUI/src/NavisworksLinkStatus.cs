using System.Windows.Controls;
using Autodesk.CoordinationModelDB;
using Autodesk.CoordinationModelUI.Properties;

namespace Autodesk.CoordinationModelUI
{
    /// <summary>
    /// Implementation of INavisworksLinkStatus
    /// </summary>
    internal class NavisworksLinkStatus : INavisworksLinkStatus
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public NavisworksLinkStatus()
        {
            LinkName = "";
            SavedPath = "";
            SavedPathType = NavisworksLinkPathType.AbsolutePath;
            AbsolutePath = "";
            m_fileSizeBytes = 0;
            m_status = NavisworksLinkStatusType.Invalid;
            // The message is set directly to match the Invalid status, because the Status setter
            // that normally keeps them in step is bypassed here.
            StatusMessage = Resources.String_LinkStatusNotFound;
            // A plain "0" without the unit, because SetFormattedSize is not called for the zero
            // size.
            FileSize = "0";
            IsPathTypeEditable = false;
            Positioning = NavisworksLinkPositionType.Original;
            // Unregistered links get distinct negative ids (-1, -2, ...) so they never collide
            // with ids from InitializeId, which start at 0.
            Id = s_uninitLinkId--;
            InstancesCount = 0;
        }

        /// <summary>
        /// Name of the Link
        /// </summary>
        public string LinkName { get; set; }

        /// <summary>
        /// Saved path of the link
        /// </summary>
        public string SavedPath { get; set; }

        /// <summary>
        /// Saved path type of the link
        /// </summary>
        public NavisworksLinkPathType SavedPathType { get; set; }

        /// <summary>
        /// Instances Count
        /// </summary>
        public int InstancesCount { get; set; }

        /// <summary>
        /// Absolute path of the link
        /// </summary>
        public string AbsolutePath { get; set; }

        /// <summary>
        /// Positioning type of the link
        /// </summary>
        public NavisworksLinkPositionType Positioning { get; set; }

        /// <summary>
        /// Formatted size of the link file
        /// </summary>
        public string FileSize { get; set; }

        /// <summary>
        /// the current status
        /// </summary>
        public string StatusMessage { get; set; }


        /// <summary>
        /// Determines if the path type can be changed
        /// </summary>
        /// <value>true if path type can be changed, false otherwise</value>
        public bool IsPathTypeEditable { get; set; }


        /// <summary>
        /// Identifier of link to identify uniquely
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// file size in bytes
        /// </summary>
        public long FileSizeBytes
        {
            get => m_fileSizeBytes;
            set
            {
                m_fileSizeBytes = value;
                // Setting the byte count always refreshes the displayed FileSize; assigning
                // m_fileSizeBytes directly would leave the text stale.
                SetFormattedSize(value);
            }
        }

        /// <summary>
        /// Set the formatted file size
        /// </summary>
        /// <param name="fileSizeBytes">the file size in bytes</param>
        public void SetFormattedSize(long fileSizeBytes)
        {
            // Bytes are divided by 1048576 (1024 * 1024) and shown with at most one decimal, e.g.
            // 1572864 bytes gives "1.5" followed by the megabytes text.
            FileSize = string.Format("{0:0.#}", fileSizeBytes / 1048576.0) + " " + Resources.String_Megabytes;
        }

        /// <summary>
        /// Status Status of the Navisworks file such as Loaded
        /// </summary>
        public NavisworksLinkStatusType Status
        {
            get => m_status;
            set
            {
                m_status = value;

                // StatusMessage follows every Status assignment; values without a case show the
                // not-found text like Invalid.
                switch (m_status)
                {
                    case NavisworksLinkStatusType.Invalid:
                        StatusMessage = Resources.String_LinkStatusNotFound;
                        break;

                    case NavisworksLinkStatusType.Found:
                        StatusMessage = Resources.String_LinkStatusFound;
                        break;

                    case NavisworksLinkStatusType.Loaded:
                        StatusMessage = Resources.String_LinkStatusLoaded;
                        break;

                    case NavisworksLinkStatusType.Unloaded:
                        StatusMessage = Resources.String_LinkStatusUnloaded;
                        break;

                    case NavisworksLinkStatusType.ErrorOpening:
                        StatusMessage = Resources.String_LinkStatusErrorOpening;
                        break;

                    default:
                        StatusMessage = Resources.String_LinkStatusNotFound;
                        break;

                }
            }
        }

        /// <summary>
        /// Initialize the Id to the next increment value
        /// </summary>
        public void InitializeId()
        {
            // Takes the next non-negative id from a counter shared by all instances; it is not
            // synchronized across threads.
            Id = s_linkId++;
        }

        /// <summary>
        /// The count when Id is not initialized
        /// </summary>
        private static int s_uninitLinkId = -1;

        /// <summary>
        /// The Id count of NavisworksLinkStatus
        /// </summary>
        private static int s_linkId = 0;

        /// <summary>
        /// The file size in bytes
        /// </summary>
        private long m_fileSizeBytes;

        /// <summary>
        /// Status of the Navisworks file such as Loaded
        /// </summary>
        private NavisworksLinkStatusType m_status;

    }
}
