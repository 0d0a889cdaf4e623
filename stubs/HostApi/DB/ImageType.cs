// Stand-in for the host's API: a raster image type; its picture is the file its parameter Path names.
namespace Autodesk.Revit.DB
{
    public class ImageType : ElementType
    {
        public ImageType(Document document) : base(document) { }

        /// <summary>Stand-in plumbing: the image file the type holds.</summary>
        public string Path
        {
            get => ParameterStore.TryGetValue(nameof(Path), out var value) ? value as string : null;
            set => ParameterStore[nameof(Path)] = value;
        }

        public int Width => GetImage()?.Width ?? 0;
        public int Height => GetImage()?.Height ?? 0;

        /// <summary>The picture, read from its file; null when the file is missing.</summary>
        public System.Drawing.Bitmap GetImage() =>
            Path != null && System.IO.File.Exists(Path) ? new System.Drawing.Bitmap(Path) : null;
    }
}
