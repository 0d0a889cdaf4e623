// Stand-in for the host's API: the type of direct shapes, holding shared geometry per target view (kept in memory; the
// geometry's count per target is kept in the parameters, so it survives the model file).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Keeps geometry per target view in memory: appending extends that view's list and stores its
    /// count as the parameter "Shape:" plus the view, and setting clears the view's list first.
    /// Snapshot copies get their own lists, so later appends don't reach them.
    /// </summary>
    public class DirectShapeType : ElementType
    {
        private Dictionary<DirectShapeTargetViewType, List<GeometryObject>> m_shapes = new Dictionary<DirectShapeTargetViewType, List<GeometryObject>>();

        public DirectShapeType(Document document) : base(document) { }

        public static DirectShapeType Create(Document document, string name, ElementId categoryId, DirectShapeTypeOptions options)
        {
            if (!options.AllowDuplicateNames && document.AllElements.OfType<DirectShapeType>().Any(t => t.Name == name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A direct shape type of that name already exists.", nameof(name));
            }
            var type = new DirectShapeType(document) { Name = name, Category = Category.GetCategory(document, categoryId) };
            document.AddElement(type);
            return type;
        }

        public void AppendShape(IList<GeometryObject> shape, DirectShapeTargetViewType targetViewType)
        {
            if (!m_shapes.TryGetValue(targetViewType, out var geometry))
            {
                m_shapes[targetViewType] = geometry = new List<GeometryObject>();
            }
            geometry.AddRange(shape);
            ParameterStore["Shape:" + targetViewType] = geometry.Count;
        }

        public void SetShape(IList<GeometryObject> shape) => SetShape(shape, DirectShapeTargetViewType.Model);

        public void SetShape(ViewShapeBuilder builder) => SetShape(builder.Geometry, builder.TargetViewType);

        private void SetShape(IList<GeometryObject> shape, DirectShapeTargetViewType targetViewType)
        {
            m_shapes.Remove(targetViewType);
            AppendShape(shape, targetViewType);
        }

        /// <summary>Stand-in plumbing: the geometry shown in a target view.</summary>
        public IList<GeometryObject> GetShape(DirectShapeTargetViewType targetViewType) =>
            m_shapes.TryGetValue(targetViewType, out var geometry) ? geometry : new List<GeometryObject>();

        internal override Element CopyState()
        {
            var copy = (DirectShapeType)base.CopyState();
            copy.m_shapes = m_shapes.ToDictionary(pair => pair.Key, pair => pair.Value.ToList());
            return copy;
        }
    }
}
