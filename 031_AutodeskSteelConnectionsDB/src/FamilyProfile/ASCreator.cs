namespace Autodesk.SteelConnectionsDB.FamilyProfile
{
    internal class ASCreator
    {
        public static void Update(global::Autodesk.Revit.DB.Document p0, global::Autodesk.SteelConnectionsDB.FamilyProfile.ObjectData p1, global::Autodesk.AdvanceSteel.Modelling.Beam p2) { }
        public static global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId Create(global::Autodesk.Revit.DB.Document p0, global::Autodesk.SteelConnectionsDB.FamilyProfile.BeamData p1) { return default; }
    }
}
