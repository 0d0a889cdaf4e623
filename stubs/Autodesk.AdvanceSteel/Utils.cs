// Stand-in for the steel modelling library: its utilities; features' display is a setting of the drawing host, kept here.
namespace Autodesk.AdvanceSteel.Utils
{
    public static class Utils
    {
        /// <summary>Stand-in plumbing: whether the features of the objects are shown.</summary>
        public static bool FeaturesVisible { get; private set; }

        /// <summary>Turns on the display of features on the objects of the current drawing.</summary>
        public static void ForceOnFeaturesVisibility() => FeaturesVisible = true;
    }
}
