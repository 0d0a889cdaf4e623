namespace Autodesk.SteelConnectionsDB
{
    internal class CustomTemplateCreationVisitor
    {
        public CustomTemplateCreationVisitor() { }
        public CustomTemplateCreationVisitor(global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId p0, global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> p1, global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> p2, global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> p3) { }
        public bool HasValidDependecies { get; set; }
    }
}
