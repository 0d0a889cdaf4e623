using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;

namespace Autodesk.Revit.CloudWorksharing.ModelData.ModelService
{
    /// <summary>
    /// Represents download record
    /// </summary>
    public class WriteDataRecord
    {
        /// <summary>
        /// Resoruce information retrieved from server.
        /// </summary>
        public ModelDataResource Resource { get; set; }

        /// <summary>
        /// File created after downloading
        /// </summary>
        public string LocalFileName { get; set; }

        /// <summary>
        /// Constructor of WriteDataRecord
        /// </summary>
        /// <param name="resource">Resoruce information retrieved from server.</param>
        /// <param name="localFileName">File created after downloading</param>
        public WriteDataRecord(ModelDataResource resource, string localFileName)
        {
            // The resource is stored as given, so later changes to the same instance show through
            // this record.
            Resource = resource;
            LocalFileName = localFileName;
        }
        /// <summary>
        /// To string
        /// </summary>
        /// <returns>formatted string</returns>
        public override string ToString()
        {
            // The resource part uses its own ToString, so the format of that half is set by the
            // resource type.
            return $"{Resource}, Name({LocalFileName})";
        }
    }
}
