/*
 * Converts version records from the DM library into BIMVersion objects. Each field falls back to a
 * sentinel value when its source is missing.
 */
using System;
using System.Collections.Generic;
using LightboxCore.DM;
using LightboxCoreImpl;

using Autodesk.Revit.Exceptions;

namespace Autodesk.CoordinationModelDB.ForgeUtils
{
    public class BIMVersion
    {
        public BIMVersion() { }

        public bool IsVersion { get; set; }
        public string Id { get; set; }
        public int VersionNumber { get; set; }
        public DateTime CreateTime { get; set; }
        public int DisplayVersion { get; set; }
        public string ItemUrn { get; set; }
        public string Base64VersionId { get; set; }


        /// <summary>
        /// A null list gives an empty list. Every entry, including a null one, adds exactly one
        /// BIMVersion.
        /// </summary>
        public static List<BIMVersion> GetItems(List<VersionData> verData)
        {
            List<BIMVersion> retVal = new List<BIMVersion>();
            if (verData != null)
            {
                foreach (VersionData versionData in verData)
                {
                    BIMVersion version = new BIMVersion();
                    // The check is case-sensitive, so only a Type of exactly "versions" sets
                    // IsVersion.
                    version.IsVersion = versionData?.Type == "versions";
                    version.Id = versionData?.Id;
                    // A missing version number becomes -1 and a missing create time becomes
                    // DateTime.MinValue.
                    version.VersionNumber = versionData?.Attributes?.VersionNumber ?? -1;
                    version.CreateTime = versionData?.Attributes?.CreateTime ?? DateTime.MinValue;
                    // DisplayVersion comes from revisionDisplayLabel, with -1 when absent.
                    version.DisplayVersion = versionData?.Attributes?.Extension?.Data?.revisionDisplayLabel ?? -1;
                    version.ItemUrn = versionData?.Attributes?.Extension?.Data?.originalItemUrn;
                    // The id is read from the derivatives relationship, not from the version's own
                    // Id.
                    version.Base64VersionId = versionData?.Relationships?.Derivatives?.Data?.Id;
                    retVal.Add(version);
                }
            }
            return retVal;
        }


    }
}
