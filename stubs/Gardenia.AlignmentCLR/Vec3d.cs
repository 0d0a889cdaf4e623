// Stand-in for the native alignment engine's wrapper: a 3d vector.
namespace Gardenia.AlignmentCLR
{
    public class Vec3d
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }
}
