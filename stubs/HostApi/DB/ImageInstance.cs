// Stand-in for the host's API: a placed raster image (its type is an ImageType).
namespace Autodesk.Revit.DB
{
    public class ImageInstance : Element
    {
        public ImageInstance(Document document) : base(document) { }
    }
}
