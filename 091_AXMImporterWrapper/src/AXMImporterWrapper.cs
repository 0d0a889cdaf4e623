/*
 * Declares delegate types for visitor callbacks, each given a ulong history value plus lists, file
 * paths or layer details.
 */
using System.Collections;
using System.Collections.Generic;

namespace AXMImporterWrapper
{
    /// <summary>
    /// excludeIds is a list of ulong pairs, so unlike a dictionary it may repeat keys.
    /// </summary>
    public delegate bool GeometriesVisitDelegate(
        ulong originalHistory,
        List<KeyValuePair<ulong, ulong>> excludeIds,
        string axmFilePath,
        string atfxmlFilePath
    );

    public delegate void HistoryDidVisitDelegate(
        ulong history,
        ulong groupHistory,
        List<InstanceDataForCreateInstance> instancesData
    );

    public delegate void HistoryVisitDelegate(ulong history);
    /// <summary>
    /// noLayerObjectIds is an untyped ArrayList, so handlers must cast each element themselves.
    /// </summary>
    public delegate void LayersVisitDelegate(ulong history, ArrayList noLayerObjectIds, KeyValuePair<string, bool> layerInfo);
    public delegate bool LevelsVisitDelegate(ulong history, ArrayList levels);
    public delegate void EdgesOrLineMeshesVisitDelegate(ulong history, ArrayList nonOwnedEdgeIds);
}
