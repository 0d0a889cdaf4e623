/*
 * Lists the three Dynamo script kinds the tool distinguishes.
 */
namespace Autodesk.AnalyticalAutomationTools
{
    internal enum DynamoScriptType
    {
        AnToPhyScript,
        PhyToAnScript,
        GeneratePlanes,
    }
}
