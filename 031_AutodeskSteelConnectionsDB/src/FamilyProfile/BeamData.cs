/*
 * Holds the data of a linear member. GetObjectData in ExtensionMethods fills its system line,
 * section size and column flag from a host element, and ASCreator builds or updates a steel beam
 * from these values.
 */
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modelling;

namespace Autodesk.SteelConnectionsDB.FamilyProfile
{
    /// <summary>The data of a beam, column or continuous footing: its section, axis, offsets and cut-backs.</summary>
    internal class BeamData : ObjectData
    {
        public string ProfTypeInternalName { get; set; }
        public ProfileType ProfType { get; set; }
        public bool IsMirrored { get; set; }
        public Vector3d Normal { get; set; }
        public int RefAxis { get; set; }
        /// <summary>
        /// StartPoint and EndPoint are in millimetres when GetObjectData fills them;
        /// ASCreator.Update moves the beam only when both are set.
        /// </summary>
        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }
        public double OffsetOnY { get; set; }
        public double OffsetOnZ { get; set; }
        public bool IsColumn { get; set; }
        public string SectionClass { get; set; }
        public string SectionSize { get; set; }
        public string FullSectionName { get; set; }
        public double StartCutBack { get; set; }
        public double EndCutBack { get; set; }
    }
}
