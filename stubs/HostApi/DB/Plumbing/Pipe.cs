// Stand-in for the host's API: a pipe between two points, of a pipe type and a piping system type (kept in its parameters
// "TypeId" and "SystemTypeId"); it takes the parameters its type declares, as a new family instance does.
namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : Element
    {
        public Pipe(Document document) : base(document)
        {
        }

        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            if (!document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            }
            var type = document.GetElement(pipeTypeId) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The pipe type is not in the document.");
            var pipe = new Pipe(document) { Category = Category.GetCategory(document, BuiltInCategory.OST_PipeCurves), Name = type.Name };
            pipe.Location = new LocationCurve(Line.CreateBound(startPoint, endPoint));
            foreach (var parameter in type.ParameterValues)
            {
                pipe.ParameterValues[parameter.Key] = parameter.Value;
            }
            pipe.ParameterValues["TypeId"] = pipeTypeId.Value;
            pipe.ParameterValues["SystemTypeId"] = systemTypeId.Value;
            pipe.ParameterValues["LevelId"] = levelId.Value;
            document.AddElement(pipe);
            return pipe;
        }
    }
}
