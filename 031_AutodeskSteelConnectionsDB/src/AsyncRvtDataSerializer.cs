using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.Revit.DB;
using Autodesk.SteelConnectionsDB.Utils;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// Keeps the data the document side needs with each steel object: the history of its generated
    /// graphics and the ids of its subelements. The data lives as long as the steel object does.
    /// </summary>
    internal static class AsyncRvtDataSerializer
    {
        private static readonly ConditionalWeakTable<FilerObject, object> s_graphics = new ConditionalWeakTable<FilerObject, object>();
        private static readonly ConditionalWeakTable<FilerObject, IDictionary<Guid, SubelementsInfo.SubelementInfo>> s_subelements = new ConditionalWeakTable<FilerObject, IDictionary<Guid, SubelementsInfo.SubelementInfo>>();

        internal static void SaveGraphicalData(FilerObject fo, GraphicsGenerationDataHistory data) => Store(s_graphics, fo, data);

        /// <summary>Keeps graphics data written in the serialized form of a background task.</summary>
        internal static void SaveGraphicalData(FilerObject fo, byte[] data) => Store(s_graphics, fo, data);

        internal static GraphicsGenerationDataHistory LoadGraphicalData(FilerObject fo) =>
            fo != null && s_graphics.TryGetValue(fo, out var data) ? data as GraphicsGenerationDataHistory : null;

        internal static void SaveSubelementsData(FilerObject fo, IDictionary<Guid, SubelementsInfo.SubelementInfo> subelements) =>
            Store(s_subelements, fo, new Dictionary<Guid, SubelementsInfo.SubelementInfo>(subelements));

        internal static IDictionary<Guid, SubelementsInfo.SubelementInfo> LoadSubelementsData(FilerObject fo) =>
            fo != null && s_subelements.TryGetValue(fo, out var data) ? data : null;

        private static void Store<T>(ConditionalWeakTable<FilerObject, T> table, FilerObject fo, T data) where T : class
        {
            if (fo == null)
                return;
            table.Remove(fo);
            if (data != null)
                table.Add(fo, data);
        }
    }
}
