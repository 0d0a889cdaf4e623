using Autodesk.Revit.DB;
namespace FreeFormRebar
{
    /// <summary>
    /// One end (start or finish of the sweep) of a loop; the constructor used decides whether Angle
    /// or Point is filled, and the other keeps its default.
    /// </summary>
    public class LoopEnd
    {
        public int LoopIdx = -1;//numero de la loop a la que pertenece
        public int endIdx = -1;// 0: inicio; 1: fin del barido
        public double Angle; //angulos, en caso de referenciar intersecciones con la misma barra, el angulo entre los vectores de inicio a fin de la curva de la barra que se interseca
        public XYZ Point; //punto, en caso de ser una intersección con otra barra
        public bool WasFlipped; // indicates the loop end was flipped
        public LoopEnd(int lIdx, int iEnd, double angl)
        {
            LoopIdx = lIdx;
            endIdx = iEnd;
            Angle = angl;
        }
        public LoopEnd (int lIdx, int iEnd, XYZ point)
        {
            LoopIdx = lIdx;
            endIdx = iEnd;
            Point = point;
        }

        // flip the loop end
        public void FlipEnd()
        {
            // Toggles between 0 and 1, so calling it twice restores endIdx but WasFlipped stays
            // true.
            endIdx = endIdx == 0 ? 1 : 0;
            WasFlipped = true;
        }
        /// <summary>
        /// True only for ends belonging to the given main loop index.
        /// </summary>
        public bool ShouldBeFirst(int mainLoop)
        {
            return LoopIdx == mainLoop;
        }
    }
}
