/*
 * Holds an increment of steel model changes as a disposable object with a settable warnings list;
 * every method body is empty, so ResolveChanges, Apply and Dispose do nothing and GetBinaryData
 * returns a new zero-length array on each call.
 */
namespace Autodesk.SteelConnectionsDB
{
    internal class SteelModelChangesIncrement2 : global::System.IDisposable
    {
        public SteelModelChangesIncrement2() { }
        public SteelModelChangesIncrement2(object p0) { }
        public void ResolveChanges(object p0, bool p1) { }
        public global::Autodesk.SteelConnectionsDB.MemoryWarningsList Warnings { get; set; }
        public byte[] GetBinaryData() { return new byte[0]; }
        public void Apply(global::Autodesk.Revit.DB.Document p0, global::System.Guid p1, global::System.Collections.Generic.ISet<global::Autodesk.Revit.DB.ElementId> p2, global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.Steel.SteelElementGeometryHistoryData> p3) { }
        public void Dispose() { }
    }
}
