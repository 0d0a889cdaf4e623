// Stand-in for the host's API: creates elements in a document.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public class Document
    {
        private readonly Autodesk.Revit.DB.Document m_document;

        internal Document(Autodesk.Revit.DB.Document document)
        {
            m_document = document;
        }

        /// <summary>A model curve on the sketch plane; a line makes a model line.</summary>
        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane)
        {
            if (!m_document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            }
            var modelCurve = curve is Line ? new ModelLine(m_document) : new ModelCurve(m_document);
            modelCurve.Category = Category.GetCategory(m_document, BuiltInCategory.OST_Lines);
            modelCurve.Location = new LocationCurve(curve);
            modelCurve.ParameterStore["SketchPlaneId"] = sketchPlane.Id;
            m_document.AddElement(modelCurve);
            return modelCurve;
        }

        /// <summary>An instance of the family type at the point; it takes the parameters its type declares (the stand-in's families have no definition).</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Autodesk.Revit.DB.Structure.StructuralType structuralType)
        {
            if (!m_document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            }
            if (symbol == null || symbol.Document != m_document)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The family type is not in the document.");
            }
            var instance = new FamilyInstance(m_document) { Category = symbol.Category, Name = symbol.Name, Location = new LocationPoint(location) };
            foreach (var parameter in symbol.ParameterStore)
            {
                instance.ParameterStore[parameter.Key] = parameter.Value;
            }
            instance.ParameterStore["TypeId"] = symbol.Id.Value;
            m_document.AddElement(instance);
            return instance;
        }
    }
}
