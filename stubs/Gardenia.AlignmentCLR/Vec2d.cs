// Stand-in for the native alignment engine's wrapper: a 2d vector (profile plane: X distance, Y elevation).
namespace Gardenia.AlignmentCLR
{
    public class Vec2d
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}
