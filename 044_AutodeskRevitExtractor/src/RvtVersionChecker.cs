using Autodesk.Revit.IO;

namespace Autodesk.RevitExtractor
{
    /// <summary>
    /// Reads what a model file says about itself (the release and language it was saved in, its paths).
    /// </summary>
    public static class RvtVersionChecker
    {
        public static RevitFileInfo GetFileInfo(string rvtFilePath)
        {
            return new RevitFileInfo(rvtFilePath);
        }
    }
}
