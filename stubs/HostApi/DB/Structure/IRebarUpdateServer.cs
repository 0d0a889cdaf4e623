// Stand-in for the host's API: a server of the rebar update service that computes free-form rebar geometry.
using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.Revit.DB.Structure
{
    public interface IRebarUpdateServer : IExternalServer
    {
        bool GenerateCurves(RebarCurvesData data);
        bool TrimExtendCurves(RebarTrimExtendData data);
        bool GetCustomHandles(RebarHandlesData data);
        bool GetCustomHandleName(RebarHandleNameData data);
        bool GetHandlesPosition(RebarHandlePositionData data);
    }
}
