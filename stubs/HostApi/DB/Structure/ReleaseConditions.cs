// Stand-in for the host's API: which forces and moments are released at one end of an analytical member.
namespace Autodesk.Revit.DB.Structure
{
    public class ReleaseConditions
    {
        public ReleaseConditions(bool start, bool fx, bool fy, bool fz, bool mx, bool my, bool mz)
        {
            Start = start;
            Fx = fx;
            Fy = fy;
            Fz = fz;
            Mx = mx;
            My = my;
            Mz = mz;
        }

        public bool Start { get; set; }
        public bool Fx { get; set; }
        public bool Fy { get; set; }
        public bool Fz { get; set; }
        public bool Mx { get; set; }
        public bool My { get; set; }
        public bool Mz { get; set; }
    }
}
