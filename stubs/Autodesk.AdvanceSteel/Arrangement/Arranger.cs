// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Arrangement.Arranger, with the members its callers use.
namespace Autodesk.AdvanceSteel.Arrangement
{
    public partial class Arranger
    {
        public dynamic Type { get; set; }
        public int NumberOfElements { get; set; }
        public double Radius { get; set; }
        public int Nx { get; set; }
        public int Ny { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public double Dx { get; set; }
        public double Wx { get; set; }
        public double Dy { get; set; }
        public double Wy { get; set; }
        public global::Autodesk.AdvanceSteel.Arrangement.Arranger.eBoundedSide BoundedSide { get; set; }
        public enum eBoundedSide
        {
            kBoundedRight,
            kBoundedLeft,
        }
        public enum eArrangerType
        {
            kRows,
            kRowsAndCols,
            kCircleArranger,
            kFinitRectangularArranger,
            kInfinitRectangularArranger,
            eUnknown,
            kCols,
            kCircular,
            RECTANGULAR,
            PATTERN,
            CIRCLE,
        }
    }
}
