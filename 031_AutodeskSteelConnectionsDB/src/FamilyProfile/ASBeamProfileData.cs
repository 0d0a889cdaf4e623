/*
 * Reads an Advance Steel beam once, in the constructor, and copies its profile type, placement,
 * offsets, role, material and section names into a single BeamData record, which GetObjectData
 * then returns to callers of the profile data provider interface.
 */
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.Profiles;

namespace Autodesk.SteelConnectionsDB.FamilyProfile
{
    class ASBeamProfileData : IFamilyProfileDataProvider
    {
        public ASBeamProfileData(Beam beam)
        {
            _data = new BeamData();

            Point3d pc;
            Vector3d cx, cy, cz;
            // Only the z axis of the beam's physical start coordinate system is kept, as the
            // profile normal; the origin and the other two axes are discarded.
            beam.PhysCSStart.GetCoordSystem(out pc, out cx, out cy, out cz);
            ProfileType pt = beam.GetProfType();
            string sectionClass = string.Empty;
            string sRunName = string.Empty;
            pt.GetSectionClass(out sRunName, out sectionClass);

            _data.ProfTypeInternalName = pt.InternalName;
            _data.ProfType = pt;
            _data.IsMirrored = beam.IsCrossSectionMirrored;
            _data.Normal = cz;
            _data.RefAxis = (int)beam.RefAxis;
            _data.StartPoint = beam.GetPointAtStart();
            _data.EndPoint = beam.GetPointAtEnd();
            // The beam's x offset becomes the Y offset and its y offset becomes the Z offset.
            _data.OffsetOnY = beam.Offsets.x;
            _data.OffsetOnZ = beam.Offsets.y;
            _data.IsColumn = beam.Role.Contains("Column");
            _data.SectionClass = sectionClass;
            _data.SectionSize = pt.RunName;
            // The section class and run name are joined with a fixed separator string into one
            // full name.
            _data.FullSectionName = $"{sectionClass}#@§@#{pt.RunName}";
            _data.Material = beam.Material;
            // Cut-backs are read only for concrete beams; for any other beam they stay at whatever
            // BeamData holds by default.
            if (null != beam as ConcreteBeam)
            {
                double cutBackStart;
                double cutBackEnd;
                beam.GetLengthOffset(out cutBackStart, out cutBackEnd);
                _data.StartCutBack = cutBackStart;
                _data.EndCutBack = cutBackEnd;
            }
        }
        public ObjectData GetObjectData()
        {
            return _data;
        }

        private BeamData _data;
    }
}
