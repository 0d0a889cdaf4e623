using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace FreeFormRebar
{
    /// <summary>
    /// Works on a copy of the input bar list; the caller's list is never modified.
    /// </summary>
    public class SelfIntersectStirrup
    {
        public List<IntersectionInfo> Bar;
        private bool bIsValid;

        public SelfIntersectStirrup(IList<IntersectionInfo> inputBar, int iEnd,
            Curve ray, double barDiam)
        {
            Bar = new List<IntersectionInfo>(inputBar);

            //extremo opuesto
            int iEnd2 = (iEnd == 0) ? 1 : 0;

            //busqueda de intersección
            XYZ pointInt;
            int iNew;
            // The copy is made first so a failed extend or trim leaves the caller's list
            // untouched.
            bool bIntersected = BarGeomUtil.FindSelfIntersection(Bar, iEnd, ray, true, out pointInt, out iNew);

            //si no hay intersección, no se efectuan acciones
            if (!bIntersected)
                return;

            //supuesto de intersección
            int iBar = (iEnd == 0) ? 0 : (Bar.Count - 1);
            // Extends the bar at end iEnd to the intersection point, then removes segments past
            // iNew from the opposite end and trims that end to the same point.
            bool dbsucc;
            dbsucc = BarGeomUtil.DoExtend(Bar, Bar[iBar].CurveTrf, pointInt, iEnd, barDiam, ref iNew);
            // Every early return leaves bIsValid false, so isValid reports false on any failure or
            // when no intersection is found.
            if (!dbsucc)
                return;

            //Remplazar las barras que están antes de la posición iNew (o despues) si iEnd.
            BarGeomUtil.RemoveToIdx(Bar, iNew, iEnd2);

            //intersectar la nueva curva con el punto de la nueva ray, y reemplazar la curva existente con la nueva curva.
            iBar = (iEnd2 == 0) ? 0 : (Bar.Count - 1);

            dbsucc = BarGeomUtil.DoTrim(Bar, Bar[iBar].CurveTrf, pointInt, iEnd2, barDiam);
            if (!dbsucc)
                return;

            //si la curva es concava, no tiene soluciones
            bIsValid = BarGeomUtil.IsStirrupConvex(Bar);


        }

        public bool isValid()
        {
            return bIsValid;
        }
    }
}
