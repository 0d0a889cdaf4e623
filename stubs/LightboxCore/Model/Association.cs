// Stand-in for the viewer core library: an association between a local element (or a group of them) and an object of a
// referenced model (or a group), with the rule set applied to its changes and the referenced model's version.
namespace LightboxCore.Model
{
    public class Association
    {
        /// <summary>Ids of groups are written with this prefix, so a group and an element of the same number differ.</summary>
        internal const string GroupPrefix = "group:";

        public Association(string localId, int referenceId, string externalId, int rulesSetId, int version)
        {
            LocalId = localId;
            ReferenceId = referenceId;
            ExternalId = externalId;
            RulesSetId = rulesSetId;
            Version = version;
        }

        public string LocalId { get; set; }
        public int ReferenceId { get; set; }
        public string ExternalId { get; set; }
        public int RulesSetId { get; set; }
        public int Version { get; set; }
        public bool IsLocalGroup => LocalId != null && LocalId.StartsWith(GroupPrefix);
        public bool IsExternalGroup => ExternalId != null && ExternalId.StartsWith(GroupPrefix);
    }
}
