/*
 * Version numbers of the client and of Revit for a translation, together with a serialized
 * snapshot string and modeling settings text.
 */
namespace ATFRevitGrpcInterface
{
    public class TranslationInfo
    {
        public int ClientVersion;

        public int ClientAtfVersion;

        public int ClientAsmVersion;
        
        public int RevitVersion;

        public int RevitAtfVersion;

        public int RevitAsmVersion;

        /// <summary>
        /// Serialized instance of RceCompositeSnapshotProviderInfo
        /// </summary>
        public string Snapshot;

        public string ModelingSettings;
    }
}
