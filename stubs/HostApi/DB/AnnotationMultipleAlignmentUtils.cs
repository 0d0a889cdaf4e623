// Stand-in for the host's API: the outline of an annotation and moving it with its leaders' ends kept in place.
// Text notes are the annotations that the stand-in's documents hold; they have no leaders.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public static class AnnotationMultipleAlignmentUtils
    {
        public static bool ElementSupportsMultiAlign(Element element) => element is TextNote;

        /// <summary>The four corners of the note's box in model coordinates, from the top-left one clockwise.</summary>
        public static IList<XYZ> GetAnnotationOutlineWithoutLeaders(Element element)
        {
            if (!(element is TextNote note))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not an annotation that can be aligned.");
            }
            var placement = ((LocationPoint)note.Location).Placement;
            var across = placement.BasisX * note.Width;
            var down = placement.BasisY * -note.Height;
            return new List<XYZ> { note.Coord, note.Coord + across, note.Coord + across + down, note.Coord + down };
        }

        public static void MoveWithAnchoredLeaders(Element element, XYZ moveVec)
        {
            if (!ElementSupportsMultiAlign(element))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not an annotation that can be aligned.");
            }
            element.Location.Move(moveVec);
        }
    }
}
