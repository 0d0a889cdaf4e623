using System;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    /// <summary>
    /// Represents the set of applicable licenses for a user and their respective features.
    /// </summary>
    /// <remarks>
    /// For documentation purposes, the values are ordered as lower to higher privelege (least capabilities to many).
    /// (higher) -> <see cref="Skyscraper"/> | <see cref="SingleUserCloudModels"/> | <see cref="None"/> (least)
    /// </remarks>
    [Flags]
    public enum Entitlements
    {
        /// <summary>
        /// Indicates no applicable entitlements.
        /// </summary>
        None = 0,

        /// <summary>
        /// Indicates the rights convered to the 'Skyscraper' entitlement.
        /// </summary>
        Skyscraper = 1 << 0,

        /// <summary>
        /// Indicates the rights convered to the 'Single User Revit Cloud Worksharing Models' entitlement.
        /// </summary>
        SingleUserCloudModels = 1 << 1
    }
}
