// Stand-in for the host's API: what the host's analytical automation tools ask of the add-in that registered itself.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Structure
{
    public interface IAnalyticalAutomationCallback
    {
        IList<ToleranceParam> GetToleranceParams(Document doc);
        IList<Curve> GetComputedReferencesForInPlan(Document doc, ISet<ElementId> selectedElements, double tolerance);
        bool RunPhysicalToAnalyticalScript(Document doc, ISet<ElementId> selectedElements, double inPlanTolerance,
            double columnsAndWallsTolerance, double floorsTolerance, double beamsTolerance);
    }
}
