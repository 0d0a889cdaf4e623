// Stand-in for the host's API: the definition of a shared parameter.
using System;

namespace Autodesk.Revit.DB
{
    public class ExternalDefinition : Definition
    {
        private ExternalDefinition(ExternalDefinitionCreationOptions options) : base(options.Name)
        {
            GUID = options.GUID;
            DataType = options.DataType;
        }

        public Guid GUID { get; }
        public ForgeTypeId DataType { get; }

        /// <summary>A shared parameter's definition without a shared parameter file.</summary>
        public static ExternalDefinition Create(ExternalDefinitionCreationOptions options) => new ExternalDefinition(options);
    }
}
