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
    }
}
