// Stand-in for the coordination-model change library: the failures its association commands post, defined with the host
// when the library loads.
using System;
using Autodesk.Revit.DB;

namespace Autodesk.LightboxDB
{
    public static class RvtFailureMessages
    {
        public static readonly FailureDefinitionId CanNotCreateAssociation = Define("6f0d6a21-3c4e-4b8a-9d01-43a0c0de0001", "The association can't be created.");
        public static readonly FailureDefinitionId CanNotCreateAssociationNoRuleAvailable = Define("6f0d6a21-3c4e-4b8a-9d01-43a0c0de0002", "The association can't be created: no rule is available.");
        public static readonly FailureDefinitionId CanNotCreateAssociationSourceElementAssociationAlreadyExists = Define("6f0d6a21-3c4e-4b8a-9d01-43a0c0de0003", "The association can't be created: the element is associated already.");
        public static readonly FailureDefinitionId CanNotCreateAssociationTargetNotInHostDoc = Define("6f0d6a21-3c4e-4b8a-9d01-43a0c0de0004", "The association can't be created: the target is not in the host document.");

        private static FailureDefinitionId Define(string guid, string message)
        {
            var id = new FailureDefinitionId(new Guid(guid));
            FailureDefinition.CreateFailureDefinition(id, FailureSeverity.Warning, message);
            return id;
        }
    }
}
