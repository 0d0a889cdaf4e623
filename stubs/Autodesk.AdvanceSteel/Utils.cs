// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Utils, the namespace of the library's utility classes.
namespace Autodesk.AdvanceSteel.Utils
{
    public static class Utils
    {
        /// <summary>Turns on the display of features on the objects of the current drawing.</summary>
        public static void ForceOnFeaturesVisibility() { }
    }
}
