// Stand-in for the host's API: moving, rotating, mirroring and copying elements.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation) =>
            ApplyTo(document, elementToMove, Transform.CreateTranslation(translation));

        public static void MoveElements(Document document, ICollection<ElementId> elementsToMove, XYZ translation)
        {
            foreach (var id in elementsToMove)
            {
                MoveElement(document, id, translation);
            }
        }

        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle) =>
            ApplyTo(document, elementToRotate, Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));

        public static void RotateElements(Document document, ICollection<ElementId> elementsToRotate, Line axis, double angle)
        {
            foreach (var id in elementsToRotate)
            {
                RotateElement(document, id, axis, angle);
            }
        }

        public static void MirrorElement(Document document, ElementId elementToMirror, Plane plane) =>
            MirrorElements(document, new List<ElementId> { elementToMirror }, plane, true);

        /// <summary>Mirrors the elements about the plane: in place, or as mirrored copies whose ids are returned.</summary>
        public static IList<ElementId> MirrorElements(Document document, ICollection<ElementId> elementsToMirror, Plane plane, bool mirrorCopies)
        {
            var reflection = Transform.CreateReflection(plane);
            var ids = mirrorCopies ? elementsToMirror.Select(id => Copy(document, id)).ToList() : elementsToMirror.ToList();
            foreach (var id in ids)
            {
                ApplyTo(document, id, reflection);
            }
            return mirrorCopies ? ids : new List<ElementId>();
        }

        /// <summary>
        /// Copies only this one element and returns just its id, whereas the host may also copy
        /// elements that depend on it and return their ids as well.
        /// </summary>
        public static ICollection<ElementId> CopyElement(Document document, ElementId elementToCopy, XYZ translation)
        {
            var copy = Copy(document, elementToCopy);
            MoveElement(document, copy, translation);
            return new List<ElementId> { copy };
        }

        private static ElementId Copy(Document document, ElementId id)
        {
            var copy = Element(document, id).CopyState();
            return document.AddElement(copy);
        }

        private static Element Element(Document document, ElementId id) =>
            document.GetElement(id) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The element does not exist in the document.");

        private static void ApplyTo(Document document, ElementId id, Transform transform)
        {
            var element = Element(document, id);
            if (element.Location == null || !element.Location.Apply(transform))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The element cannot be moved.");
            }
        }
    }
}
