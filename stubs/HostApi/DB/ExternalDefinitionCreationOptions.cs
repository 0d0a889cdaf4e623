// Stand-in for the host's API: the name, data type and GUID of a shared parameter to make.
using System;

namespace Autodesk.Revit.DB
{
    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId dataType)
        {
            Name = name;
            DataType = dataType;
        }

        public string Name { get; set; }
        public ForgeTypeId DataType { get; set; }
        public Guid GUID { get; set; } = Guid.NewGuid();
    }
}
