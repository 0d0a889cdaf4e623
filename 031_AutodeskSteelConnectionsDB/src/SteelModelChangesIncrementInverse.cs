/*
 * Gathers the data of a steel model change increment into fixed collections: object ids sorted
 * into five groups named by a pair of states, profile types to restore or remove by their string
 * key, and saved object descriptors to restore or remove by object id. Each collection is created
 * empty with the instance and only filled, never replaced.
 */
namespace Autodesk.SteelConnectionsDB
{
    internal class SteelModelChangesIncrementInverse
    {
        /// <summary>
        /// As hash sets, these ignore an id added twice, so each id appears at most once per group,
        /// though the same id may sit in several groups.
        /// </summary>
        public global::System.Collections.Generic.HashSet<global::System.Guid> New2Add { get; } = new global::System.Collections.Generic.HashSet<global::System.Guid>();
        public global::System.Collections.Generic.HashSet<global::System.Guid> Erase2Changed { get; } = new global::System.Collections.Generic.HashSet<global::System.Guid>();
        public global::System.Collections.Generic.HashSet<global::System.Guid> Erase2Remove { get; } = new global::System.Collections.Generic.HashSet<global::System.Guid>();
        public global::System.Collections.Generic.HashSet<global::System.Guid> Changed2Remove { get; } = new global::System.Collections.Generic.HashSet<global::System.Guid>();
        public global::System.Collections.Generic.HashSet<global::System.Guid> New2Remove { get; } = new global::System.Collections.Generic.HashSet<global::System.Guid>();
        /// <summary>
        /// Keyed by profile name; Add throws on a name already present, while the indexer
        /// overwrites the earlier profile.
        /// </summary>
        public global::System.Collections.Generic.Dictionary<string, global::Autodesk.AdvanceSteel.Modelling.ProfileType> Profiles2Restore { get; } = new global::System.Collections.Generic.Dictionary<string, global::Autodesk.AdvanceSteel.Modelling.ProfileType>();
        public global::System.Collections.Generic.HashSet<string> Profiles2Remove { get; } = new global::System.Collections.Generic.HashSet<string>();
        /// <summary>
        /// Keyed by the steel object's id, with the same Add versus indexer behaviour on a repeated
        /// key.
        /// </summary>
        public global::System.Collections.Generic.Dictionary<global::System.Guid, global::Autodesk.AdvanceSteel.Modelling.FilerObjectSaveDescriptor> FilerData2Restore { get; } = new global::System.Collections.Generic.Dictionary<global::System.Guid, global::Autodesk.AdvanceSteel.Modelling.FilerObjectSaveDescriptor>();
        public global::System.Collections.Generic.HashSet<global::System.Guid> FilerData2Remove { get; } = new global::System.Collections.Generic.HashSet<global::System.Guid>();
    }
}
