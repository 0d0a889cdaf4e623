// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.BeamNotchEx, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class BeamNotchEx : global::Autodesk.AdvanceSteel.Modelling.BeamNotch
    {
        public BeamNotchEx() { }
        public BeamNotchEx(object p0, object p1, double p2, double p3) { }
        public object XAngle { get; set; }
        public dynamic XRotation { get; set; }
        public object ZAngle { get; set; }
        public object AxisAngle { get; set; }
        public enum eXRotation
        {
            X,
            Y,
        }
    }
}
