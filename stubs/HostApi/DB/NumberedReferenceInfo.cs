// Stand-in for the host's API: which numbering schema and partition number a referenced element.
namespace Autodesk.Revit.DB
{
    public class NumberedReferenceInfo
    {
        private readonly Reference m_reference;

        internal NumberedReferenceInfo(Reference reference, NumberingSchema schema, string partitionName)
        {
            m_reference = reference;
            NumberingSchemaId = schema.Id;
            NumberingSchemaName = schema.Name;
            NumberingParameterId = schema.GetSettings().GetNumberingOutputParameter().ParameterId;
            PartitionName = partitionName;
        }

        public ElementId NumberingSchemaId { get; }
        public string NumberingSchemaName { get; }
        /// <summary>The parameter the schema writes its numbers to.</summary>
        public ElementId NumberingParameterId { get; }
        public string PartitionName { get; }

        public Reference GetReference() => m_reference;
    }
}
