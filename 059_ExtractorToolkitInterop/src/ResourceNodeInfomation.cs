/*
 * Describes file resources for the design tree: one resource's URN, bubble URN, role, type string
 * and sub-bubble flag, with JSON round-tripping, plus a group type that pairs a list of such
 * resources with a directory path. The design tree writer adds a group by passing each entry of
 * InfoList in turn.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.ExtractorUtility;

namespace ExtractorToolkitInterop
{
    /// <summary>
    /// Describes a file resource that is added to the design tree
    /// </summary>
    public class ResourceNodeInfomation
    {
        public string URN;
        public string BubbleURN;
        public string Role;
        public string MineType;
        public bool NeedSubBubbleJson;
        private string m_status;

        // serializer
        public static string JSONStringify(ResourceNodeInfomation msg)
        {
            return JsonSerializer.Stringify(msg);
        }

        // deserializer
        public static ResourceNodeInfomation JSONParse(string jsonString)
        {
            // Stays null if parsing throws, so malformed JSON yields null rather than an
            // exception.
            ResourceNodeInfomation info = null;

            try
            {
                info = JsonSerializer.Parse<ResourceNodeInfomation>(jsonString);
            }
            catch (Exception) {}

            return info;
        }

        public string Status {
            get { return m_status; }
            set { m_status = value; }
        }

        /// <summary>
        /// The flag is marshalled as a one-byte value for native callers; Status is left null.
        /// </summary>
        public ResourceNodeInfomation(string urn, string bubbleURN, string role, string mineType, [MarshalAs(UnmanagedType.U1)] bool needSubBubbleJson)
        {
            URN = urn;
            BubbleURN = bubbleURN;
            Role = role;
            MineType = mineType;
            NeedSubBubbleJson = needSubBubbleJson;
        }

        /// <summary>
        /// Sets every string field to empty instead of null, while NeedSubBubbleJson stays false
        /// and Status stays null.
        /// </summary>
        public ResourceNodeInfomation()
        {
            URN = string.Empty;
            BubbleURN = string.Empty;
            Role = string.Empty;
            MineType = string.Empty;
            m_status = null;
        }
    }

    /// <summary>
    /// A group of file resources located in one directory
    /// </summary>
    public class ResourceNodeInformationGroup
    {
        private IList<ResourceNodeInfomation> mList;
        private string mDirectoryPath;

        public ResourceNodeInformationGroup()
        {
            // Starts with an empty list and an empty path, so iterating InfoList on a new group
            // does nothing until entries are added.
            mList = new List<ResourceNodeInfomation>();
            mDirectoryPath = string.Empty;
        }

        public string DirectoryPath {
            get { return mDirectoryPath; }
            set { mDirectoryPath = value; }
        }

        public IList<ResourceNodeInfomation> InfoList {
            get { return mList; }
            set { mList = value; }
        }
    }
}
