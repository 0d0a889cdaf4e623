// Stand-in for the host's API: the graphics and graphics histories the steel add-in computed for steel elements during a task, by steel object, until the host takes them.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Steel
{
    public class SteelElementTempGeometryContainer
    {
        /// <summary>Stand-in plumbing: the graphics kept, by steel object.</summary>
        public Dictionary<Guid, SteelElementGeometryData> GeometryData { get; } = new Dictionary<Guid, SteelElementGeometryData>();
        /// <summary>Stand-in plumbing: the graphics histories kept, by steel object.</summary>
        public Dictionary<Guid, SteelElementGeometryHistoryData> GeometryHistoryData { get; } = new Dictionary<Guid, SteelElementGeometryHistoryData>();

        public void Reset()
        {
            GeometryData.Clear();
            GeometryHistoryData.Clear();
        }

        public SteelElementGeometryData AddGeometryData(Guid uid) => GeometryData[uid] = new SteelElementGeometryData();

        public SteelElementGeometryHistoryData AddGeometryHistoryData(Guid uid) => GeometryHistoryData[uid] = new SteelElementGeometryHistoryData(uid);
    }
}
