// Stand-in for the steel modelling library: the solid modeler's settings, the body context a contour is taken in.
namespace Autodesk.AdvanceSteel.Modelling
{
    public static class Modeler
    {
        public static class BodyContext
        {
            public enum eBodyContext
            {
                kModelBC,
            }
        }
    }
}
