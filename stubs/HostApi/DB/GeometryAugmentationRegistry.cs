// Stand-in for the host's API: where the host keeps, per element and server, the transforms of the geometry that the server adds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class GeometryAugmentationRegistry
    {
        private static readonly Dictionary<(ElementId, Guid, ExternalGeometryId), Transform> s_transforms = new Dictionary<(ElementId, Guid, ExternalGeometryId), Transform>();
        private static readonly Dictionary<(ElementId, Guid), Transform> s_coordinateSystems = new Dictionary<(ElementId, Guid), Transform>();

        /// <summary>The transform set for the geometry; identity when none is set.</summary>
        public static Transform GetAugmentedGeometryTransform(Element element, Guid serverGuid, ExternalGeometryId externalGeometryId) =>
            s_transforms.TryGetValue((element.Id, serverGuid, externalGeometryId), out var transform) ? new Transform(transform) : Transform.Identity;

        public static void SetAugmentedGeometryTransform(Element element, Guid serverGuid, ExternalGeometryId externalGeometryId, Transform transform) =>
            s_transforms[(element.Id, serverGuid, externalGeometryId)] = new Transform(transform);

        public static void ResetAllAugmentedGeometryTransforms(Element element, Guid serverGuid)
        {
            foreach (var key in s_transforms.Keys.Where(k => k.Item1 == element.Id && k.Item2 == serverGuid).ToList())
            {
                s_transforms.Remove(key);
            }
        }

        public static void SetAugmentedGeometryCoordinateSystem(Element element, Guid serverGuid, Transform coordinateSystem) =>
            s_coordinateSystems[(element.Id, serverGuid)] = new Transform(coordinateSystem);

        /// <summary>The coordinate system set for the element; identity when none is set.</summary>
        public static Transform GetAugmentedGeometryCoordinateSystem(Element element, Guid serverGuid) =>
            s_coordinateSystems.TryGetValue((element.Id, serverGuid), out var transform) ? new Transform(transform) : Transform.Identity;

        public static void ResetAugmentedGeometryCoordinateSystem(Element element, Guid serverGuid) => s_coordinateSystems.Remove((element.Id, serverGuid));
    }
}
