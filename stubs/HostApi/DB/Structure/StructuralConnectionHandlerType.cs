// Stand-in for the host's API: StructuralConnectionHandlerType, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Structure
{
    /// <summary>
    /// Imitates a connection type whose queries return defaults and whose setters and data copies
    /// do nothing; Create gives null, unlike the host, which makes a type.
    /// </summary>
    public class StructuralConnectionHandlerType : global::Autodesk.Revit.DB.Element
    {
        public StructuralConnectionHandlerType(global::Autodesk.Revit.DB.Document document) : base(document) { }
        public string FamilyName { get; set; }
        public int GetDetailedParametersBufferSize() { return default; }
        public bool GetCustomConnectionTemplateUniqueId(ref global::System.Guid p0) { return default; }
        public bool GetCustomConnectionTemplateDataHash(ref string p0) { return default; }
        public int GetCustomConnectionTemplateDataSize() { return default; }
        public void GetCustomConnectionTemplateData(global::System.IntPtr p0, int p1) { }
        public void SetCustomConnectionTemplateData(global::System.IntPtr p0, int p1, string p2, global::System.Guid p3) { }
        public dynamic ConnectionGuid { get; set; }
        public static global::Autodesk.Revit.DB.Structure.StructuralConnectionHandlerType Create(global::Autodesk.Revit.DB.Document p0, object p1, object p2, object p3, global::Autodesk.Revit.DB.ElementId p4) { return default; }
        public bool IsDetailed() { return default; }
        public void GetDetailedParameters(global::System.IntPtr p0, int p1) { }
        public static global::Autodesk.Revit.DB.Structure.StructuralConnectionHandlerType Create(global::Autodesk.Revit.DB.Document p0, object p1, object p2, object p3, global::Autodesk.Revit.DB.ElementId p4, object p5) { return default; }
        public void SetDetailedParameters(global::System.IntPtr p0, int p1, bool p2) { }
        public dynamic GetInputPointsInfo() { return default; }
    }
}
