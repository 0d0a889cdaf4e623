// Stand-in for the host's API: StructuralConnectionHandler, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Structure
{
    /// <summary>
    /// Imitates a steel connection element; its origin comes from its point location and its rule
    /// from stored parameters, while most other members return defaults.
    /// </summary>
    public class StructuralConnectionHandler : global::Autodesk.Revit.DB.Element
    {
        public StructuralConnectionHandler(global::Autodesk.Revit.DB.Document document) : base(document) { }
        public global::Autodesk.Revit.DB.ElementId GetTypeId() { return default; }
        public global::Autodesk.Revit.DB.XYZ GetOrigin() => (Location as global::Autodesk.Revit.DB.LocationPoint)?.Point ?? global::Autodesk.Revit.DB.XYZ.Zero;
        public global::Autodesk.Revit.DB.Structure.ConnectionHandlerTypeData GetConnectionHandlerTypeData(global::Autodesk.Revit.DB.Document p0) =>
            p0.GetElement(GetTypeId() ?? global::Autodesk.Revit.DB.ElementId.InvalidElementId) is global::Autodesk.Revit.DB.Structure.StructuralConnectionHandlerType type
                ? new global::Autodesk.Revit.DB.Structure.ConnectionHandlerTypeData(type.ParameterStore.TryGetValue("HasCodeCheckEngine", out var value) && value is bool has && has) : null;
        public bool GetFailed() { return default; }
        public bool OverrideTypeParams { get; set; }
        public global::Autodesk.Revit.DB.ExtObjectId GetExtObjectId(global::Autodesk.Revit.DB.Document p0) { return default; }
        public bool IsDetailed() { return default; }
        public bool IsCustom() { return default; }
        public void ChangeTypeId(global::Autodesk.Revit.DB.ElementId p0) { }
        public string GetConnectionRule(global::Autodesk.Revit.DB.Document p0) => ParameterValues.TryGetValue("ConnectionRule", out var rule) ? rule as string : null;
        public bool IsDisconnectedIntentionally { get; set; }
        /// <summary>
        /// Always an empty list here, unlike the host, which gives the ids of the elements the
        /// connection joins.
        /// </summary>
        public global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.ElementId> GetConnectedElementIds() { return new global::System.Collections.Generic.List<global::Autodesk.Revit.DB.ElementId>(); }
        public global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.Structure.ConnectionInputPoint> GetInputPoints() => new global::System.Collections.Generic.List<global::Autodesk.Revit.DB.Structure.ConnectionInputPoint>();
    }
}
