using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB.FamilyProfile
{
    /// <summary>Makes and updates the steel beams of the host's structural members from their data.</summary>
    internal class ASCreator
    {
        /// <summary>A new steel beam of the member's section along its system line, written to the current steel database.</summary>
        public static ObjectId Create(Document doc, BeamData data)
        {
            var beam = new StraightBeam(new ProfileType(data.SectionClass ?? string.Empty, data.SectionSize ?? string.Empty), data.StartPoint, data.EndPoint)
            {
                Material = data.Material,
                Role = data.IsColumn ? "Column" : "Beam",
            };
            beam.WriteToDb();
            return beam.GetObjectId();
        }

        /// <summary>Brings the steel beam to the member's data: its material, and for a member its system line.</summary>
        public static void Update(Document doc, ObjectData data, Beam beam)
        {
            if (!string.IsNullOrEmpty(data.Material))
                beam.Material = data.Material;
            if (data is BeamData member && member.StartPoint != null && member.EndPoint != null)
            {
                beam.SetSysStart(member.StartPoint);
                beam.SetSysEnd(member.EndPoint);
            }
            beam.WriteToDb();
        }
    }
}
