// Stand-in for the host's API: the server of the host's external parameter service, which picks parameters for the host's dialogs.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExternalService
{
    public interface IExternalParameterServer : IExternalServer
    {
        ParameterSelectionResult SelectParameterWithDataType(Document doc, ForgeTypeId requiredDataType, ProjectParameterAccess projectParameters, IList<string> paramNames, bool requireCategoryBinding);
        ParameterSelectionResult SelectParameterProhibitingDataTypes(Document doc, IList<ForgeTypeId> prohibitedDataTypes, ProjectParameterAccess projectParameters, IList<string> paramNames, bool requireCategoryBinding);
        void ManageParameters(Document doc, ProjectParameterAccess projectParameters);
    }
}
