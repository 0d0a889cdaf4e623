// Stand-in for the host's API: an element of the in-memory document, with its parameters.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class Element
    {
        internal Dictionary<string, object> ParameterValues = new Dictionary<string, object>();

        public Element(Document document)
        {
            Document = document;
            Id = ElementId.InvalidElementId;
        }

        public ElementId Id { get; internal set; }
        public Document Document { get; internal set; }
        public Category Category { get; set; }
        public virtual string Name { get; set; } = string.Empty;
        public bool Pinned { get; set; }
        public virtual Location Location { get; set; }
        public bool IsValidObject => Document != null && Document.GetElement(Id) == this;
        /// <summary>The element's id across sessions: the stand-in keeps ids in the model file, so it is the id's text (Document.GetElement reads it back).</summary>
        public string UniqueId => Id.ToString();

        /// <summary>How the element stands in a phase: its parameters "PhaseCreated" and "PhaseDemolished" name phases; none, no phase.</summary>
        public ElementOnPhaseStatus GetPhaseStatus(ElementId phaseId)
        {
            int Sequence(ElementId id) => (Document.GetElement(id) as Phase)?.SequenceNumber ?? int.MaxValue;
            var created = LookupParameter("PhaseCreated")?.AsElementId();
            if (created == null)
            {
                return ElementOnPhaseStatus.None;
            }
            var phase = Sequence(phaseId);
            var demolished = Sequence(LookupParameter("PhaseDemolished")?.AsElementId());
            return Sequence(created) > phase ? ElementOnPhaseStatus.Future
                : demolished < phase ? ElementOnPhaseStatus.Past
                : demolished == phase ? (Sequence(created) == phase ? ElementOnPhaseStatus.Temporary : ElementOnPhaseStatus.Demolished)
                : Sequence(created) == phase ? ElementOnPhaseStatus.New : ElementOnPhaseStatus.Existing;
        }

        /// <summary>The element's solid: the box between its parameters "BoxMin" and "BoxMax" ("x;y;z"), its faces referenced by index; empty when it has none.</summary>
        public GeometryElement get_Geometry(Options options)
        {
            var geometry = new GeometryElement();
            if (ParameterValues.TryGetValue("BoxMin", out var min) && ParameterValues.TryGetValue("BoxMax", out var max))
            {
                XYZ Read(object text) { var v = System.Array.ConvertAll(((string)text).Split(';'), t => double.Parse(t, System.Globalization.CultureInfo.InvariantCulture)); return new XYZ(v[0], v[1], v[2]); }
                XYZ a = Read(min), b = Read(max);
                var profile = new CurveLoop();
                var corners = new[] { a, new XYZ(b.X, a.Y, a.Z), new XYZ(b.X, b.Y, a.Z), new XYZ(a.X, b.Y, a.Z) };
                for (int i = 0; i < 4; i++) profile.Append(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
                var solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { profile }, XYZ.BasisZ, b.Z - a.Z);
                int index = 0;
                foreach (var face in solid.Faces) face.Reference = new Reference(this, index++);
                geometry.Add(solid);
            }
            return geometry;
        }

        /// <summary>The box between the element's parameters "BoxMin" and "BoxMax", as its geometry has it; null when it has none.</summary>
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            if (!ParameterValues.TryGetValue("BoxMin", out var min) || !ParameterValues.TryGetValue("BoxMax", out var max))
            {
                return null;
            }
            XYZ Read(object text) { var v = System.Array.ConvertAll(((string)text).Split(';'), t => double.Parse(t, System.Globalization.CultureInfo.InvariantCulture)); return new XYZ(v[0], v[1], v[2]); }
            return new BoundingBoxXYZ { Min = Read(min), Max = Read(max) };
        }

        public Parameter LookupParameter(string name) => ParameterValues.ContainsKey(name) ? new Parameter(this, name) : null;

        public Parameter get_Parameter(BuiltInParameter parameterId) =>
            ParameterValues.ContainsKey(parameterId.ToString()) ? new Parameter(this, parameterId.ToString()) : null;

        /// <summary>The element's parameters.</summary>
        public ParameterSet Parameters => new ParameterSet(GetOrderedParameters());

        public IList<Parameter> GetOrderedParameters()
        {
            var parameters = new List<Parameter>();
            foreach (var name in ParameterValues.Keys)
            {
                parameters.Add(new Parameter(this, name));
            }
            return parameters;
        }

        /// <summary>Stand-in plumbing: the stored values of every parameter, by name.</summary>
        public IDictionary<string, object> ParameterStore => ParameterValues;

        /// <summary>Stand-in plumbing: a copy of this element's state, for a transaction's roll-back.</summary>
        internal virtual Element CopyState()
        {
            var copy = (Element)MemberwiseClone();
            copy.ParameterValues = new Dictionary<string, object>(ParameterValues);
            copy.Location = Location?.CopyFor(copy);
            return copy;
        }

        /// <summary>Stand-in plumbing: puts back the state that <see cref="CopyState"/> took.</summary>
        internal void RestoreState(Element copy)
        {
            for (var type = GetType(); type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    field.SetValue(this, field.GetValue(copy));
                }
            }
            Location = copy.Location?.CopyFor(this);
        }
        public static ChangeType GetChangeTypeAny() => ChangeType.Any;
        public static ChangeType GetChangeTypeElementDeletion() => ChangeType.ElementDeletion;
        public static ChangeType GetChangeTypeElementAddition() => ChangeType.ElementAddition;
        public ElementId GroupId { get; set; } = ElementId.InvalidElementId;
        /// <summary>The element's type, kept in its parameters so that it survives save and load.</summary>
        public ElementId GetTypeId() => ParameterValues.TryGetValue("TypeId", out var value) && value != null ? new ElementId(System.Convert.ToInt64(value)) : ElementId.InvalidElementId;

        /// <summary>The entity of the schema; one that is not valid when the element holds none.</summary>
        public ExtensibleStorage.Entity GetEntity(ExtensibleStorage.Schema schema)
        {
            var key = ExtensibleStorage.DataStorage.EntityKey(schema.GUID);
            if (!ParameterStore.ContainsKey(key))
            {
                return new ExtensibleStorage.Entity();
            }
            var entity = new ExtensibleStorage.Entity(schema);
            foreach (var pair in System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(ParameterStore, (pair => pair.Key.StartsWith(key + ":")))))
            {
                entity.Values[pair.Key.Substring(key.Length + 1)] = pair.Value;
            }
            return entity;
        }

        public void SetEntity(ExtensibleStorage.Entity entity)
        {
            var key = ExtensibleStorage.DataStorage.EntityKey(entity.Schema.GUID);
            ParameterStore[key] = entity.Schema.SchemaName;
            foreach (var pair in entity.Values)
            {
                ParameterStore[key + ":" + pair.Key] = pair.Value;
            }
        }
    }
}
