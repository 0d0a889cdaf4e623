// Stand-in for the viewer core library: the data-management service's reply for a version of an item.
using System;

namespace LightboxCore.DM
{
    public class Version
    {
        public VersionData Data { get; set; }
    }

    public class VersionData
    {
        public string Type { get; set; }
        public string Id { get; set; }
        public VersionAttributes Attributes { get; set; }
        public VersionRelationships Relationships { get; set; }
        public VersionLinks Links { get; set; }
    }

    public class VersionAttributes
    {
        public string Name { get; set; }
        public int? VersionNumber { get; set; }
        public DateTime? CreateTime { get; set; }
        public VersionExtension Extension { get; set; }
    }

    public class VersionExtension
    {
        public VersionExtensionData Data { get; set; }
    }

    public class VersionExtensionData
    {
        public int? revisionDisplayLabel { get; set; }
        public string originalItemUrn { get; set; }
    }

    public class VersionRelationships
    {
        public VersionDerivatives Derivatives { get; set; }
    }

    public class VersionDerivatives
    {
        public VersionDerivativesData Data { get; set; }
    }

    public class VersionDerivativesData
    {
        public string Id { get; set; }
    }

    public class VersionLinks
    {
        public VersionLink WebView { get; set; }
    }

    public class VersionLink
    {
        public string Href { get; set; }
    }
}
