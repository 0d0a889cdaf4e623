namespace Autodesk.SteelConnectionsDB.FamilyProfile
{
    internal class BeamData : ObjectData
    {
        public dynamic ProfTypeInternalName { get; set; }
        public global::Autodesk.AdvanceSteel.Modelling.ProfileType ProfType { get; set; }
        public dynamic IsMirrored { get; set; }
        public global::Autodesk.AdvanceSteel.Geometry.Vector3d Normal { get; set; }
        public int RefAxis { get; set; }
        public dynamic StartPoint { get; set; }
        public dynamic EndPoint { get; set; }
        public dynamic OffsetOnY { get; set; }
        public dynamic OffsetOnZ { get; set; }
        public dynamic IsColumn { get; set; }
        public string SectionClass { get; set; }
        public dynamic SectionSize { get; set; }
        public string FullSectionName { get; set; }
        public dynamic Material { get; set; }
        public double StartCutBack { get; set; }
        public double EndCutBack { get; set; }
    }
}
