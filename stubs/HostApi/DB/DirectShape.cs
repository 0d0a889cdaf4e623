// Stand-in for the host's API: an element of imported geometry; an instance of a library type is placed by a transform.
// Its application ids and type are kept in the parameters, so they survive the model file.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class DirectShape : Element
    {
        private DirectShapeOptions m_options = new DirectShapeOptions();

        public DirectShape(Document document) : base(document) { }

        public string ApplicationId
        {
            get => ParameterStore.TryGetValue(nameof(ApplicationId), out var value) ? value as string : null;
            set => ParameterStore[nameof(ApplicationId)] = value;
        }

        public string ApplicationDataId
        {
            get => ParameterStore.TryGetValue(nameof(ApplicationDataId), out var value) ? value as string : null;
            set => ParameterStore[nameof(ApplicationDataId)] = value;
        }

        /// <summary>Stand-in plumbing: the geometry the element shows.</summary>
        public IList<GeometryObject> Shape { get; private set; } = new List<GeometryObject>();

        public DirectShapeOptions GetOptions() => m_options;

        public void SetOptions(DirectShapeOptions options) => m_options = options;

        public void SetShape(IList<GeometryObject> shape) => Shape = shape.ToList();

        public static DirectShape CreateElementInstance(Document document, ElementId typeId, ElementId categoryId, string definitionId, Transform transform)
        {
            if (DirectShapeLibrary.GetDirectShapeLibrary(document).FindDefinitionType(definitionId) != typeId)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The definition id does not name the type in the library.", nameof(definitionId));
            }
            var shape = new DirectShape(document) { Category = Category.GetCategory(document, categoryId) };
            document.AddElement(shape);
            shape.ParameterStore["TypeId"] = typeId.Value;
            shape.SetShape(CreateGeometryInstance(document, definitionId, transform));
            return shape;
        }

        /// <summary>The library type's model geometry, placed by the transform.</summary>
        public static IList<GeometryObject> CreateGeometryInstance(Document document, string definitionId, Transform transform)
        {
            var type = document.GetElement(DirectShapeLibrary.GetDirectShapeLibrary(document).FindDefinitionType(definitionId)) as DirectShapeType
                ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The definition id is not in the library.", nameof(definitionId));
            return type.GetShape(DirectShapeTargetViewType.Model).Select(g => g is Curve curve ? curve.CreateTransformed(transform) : g).ToList();
        }
    }
}
