// Stand-in for the viewer core library: a model that associations refer to: the local project, or a cloud model
// by its project and lineage (item) id.
namespace LightboxCore.Model
{
    public class Reference
    {
        public int Id { get; set; }
        public string ProjectId { get; set; }
        public string LineageId { get; set; }
        /// <summary>The last version of the referenced model that the project saw.</summary>
        public int LastKnownVersion { get; set; }
    }
}
