/*
 * Maps script, Dynamo node and tolerance kinds to fixed GUIDs that identify sample Dynamo graphs
 * and the input nodes inside them. Any value without a case maps to Guid.Empty, which callers
 * treat as not found: GetScriptPath returns an empty string for it and GetInputNodeValue returns
 * null.
 */
using System;
using System.Globalization;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.AnalyticalAutomationTools
{
    internal class DynamoScriptIdManager
    {
        /// <summary>
        /// Node ids are written in the 32-digit form without hyphens, the same "N" form that
        /// GetScriptPath searches for on a graph's Id lines; Guid.Parse accepts that form.
        /// </summary>
        public static Guid GetNodeId(DynamoNodeType nodeType)
        {
            switch (nodeType)
            {
                case DynamoNodeType.PhyToAnSelectionNode:
                    return Guid.Parse("4a03a11ac8fd4046b0e0f660c1c992a7");
                case DynamoNodeType.PhyToAnColumnWallToleranceNode:
                    return Guid.Parse("27b12df6e11a4ab69a272b32ce0eea6a");
                case DynamoNodeType.PhyToAnBeamToleranceNode:
                    return Guid.Parse("28272c1fa6f74b6280d484d6c1cc76ca");
                case DynamoNodeType.PhyToAnFloorToleranceNode:
                    return Guid.Parse("7cb81fb7f0a147089c898ffeea7db7cc");
                case DynamoNodeType.PhyToAnInPlanToleranceNode:
                    return Guid.Parse("e5e665727d634e5dae09dfe95b17a587");
                case DynamoNodeType.GeneratePlanesSelectioNode:
                    return Guid.Parse("c830ab15f2e94ec4944ec97f94c96b3f");
                case DynamoNodeType.GeneratePlanesToleranceNode:
                    return Guid.Parse("496820ec7ff248fab728f7c0cd821a3b");
                case DynamoNodeType.AnToPhySelectionNode:
                    return Guid.Parse("5362c0a92cd548f49ede3b4a4c9b8857");
                default:
                    return Guid.Empty;
            }
        }

        /// <summary>
        /// Script ids are written in the hyphenated "D" form, which GetScriptPath matches on the
        /// Uuid line of a graph file.
        /// </summary>
        public static Guid GetScriptId(DynamoScriptType scriptType)
        {
            switch (scriptType)
            {
                case DynamoScriptType.AnToPhyScript:
                    return Guid.Parse("90bc6ec1-e5af-445f-82ae-b8ade9459b82");
                case DynamoScriptType.PhyToAnScript:
                    return Guid.Parse("c1119b23-a788-4a4b-adc9-5507adca943d");
                case DynamoScriptType.GeneratePlanes:
                    return Guid.Parse("6769244a-281b-40de-9d39-eeebc60ebb37");
                default:
                    return Guid.Empty;
            }
        }

        /// <summary>
        /// Translates a tolerance setting to the node that holds it, covering the four
        /// physical-to-analytical tolerance nodes only; selection and plane-generation nodes cannot
        /// be reached through this method.
        /// </summary>
        public static Guid GetToleranceNodeId(ToleranceType toleranceType)
        {
            switch (toleranceType)
            {
                case ToleranceType.InPlaneMeshTolerance:
                    return GetNodeId(DynamoNodeType.PhyToAnInPlanToleranceNode);
                case ToleranceType.ColumnWallMatchingDistance:
                    return GetNodeId(DynamoNodeType.PhyToAnColumnWallToleranceNode);
                case ToleranceType.FloorElementMatchingDistance:
                    return GetNodeId(DynamoNodeType.PhyToAnFloorToleranceNode);
                case ToleranceType.BeamMatchingDistance:
                    return GetNodeId(DynamoNodeType.PhyToAnBeamToleranceNode);
                default:
                    return Guid.Empty;
            }
        }
    }
}
