/*
 * Lists the Dynamo node kinds the tool distinguishes, grouped by name prefix into selection and
 * tolerance nodes.
 */
namespace Autodesk.AnalyticalAutomationTools
{
    internal enum DynamoNodeType
    {
        PhyToAnSelectionNode,
        PhyToAnColumnWallToleranceNode,
        PhyToAnBeamToleranceNode,
        PhyToAnFloorToleranceNode,
        PhyToAnInPlanToleranceNode,
        GeneratePlanesSelectioNode,
        GeneratePlanesToleranceNode,
        AnToPhySelectionNode
    }
}
