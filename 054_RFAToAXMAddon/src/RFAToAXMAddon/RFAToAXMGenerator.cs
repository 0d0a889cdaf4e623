using System;
using System.IO;
using Autodesk.Revit.ApplicationServices;

namespace RFAToAXMAddon
{
    /// <summary>
    /// Converts each family file of the family library into FormIt content in the content library,
    /// keeping the library's sub-folders, and reports each file as it finishes.
    /// </summary>
    public class RFAToAXMGenerator
    {
        public delegate void FileGenerateFinishDelegate(string familyPath, bool succeeded);

        public event FileGenerateFinishDelegate fileGenerateFinishEvent;

        private readonly string familyLibraryPath_;
        private readonly string contentLibraryPath_;
        private readonly bool recursive_;
        private readonly ResultLog resultLog_;
        private volatile bool canceled_;

        public RFAToAXMGenerator(string familyLibraryPath, string contentLibraryPath, bool recursive, ResultLog resultLog)
        {
            familyLibraryPath_ = familyLibraryPath;
            contentLibraryPath_ = contentLibraryPath;
            recursive_ = recursive;
            resultLog_ = resultLog;
        }

        public void cancleClicked() => canceled_ = true;

        /// <summary>
        /// Converts the families, each opened on the template; the converter that writes a family's
        /// geometry as FormIt content is not in this part, so each family is logged as not converted.
        /// </summary>
        public void Generator(Application application, string familyPath, string templatePath)
        {
            var files = familyPath != null ? new[] { familyPath }
                : Directory.GetFiles(familyLibraryPath_, "*.rfa", recursive_ ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            foreach (var file in files)
            {
                if (canceled_)
                {
                    resultLog_.addFailure(file, "cancelled");
                    continue;
                }
                var target = Path.ChangeExtension(Path.Combine(contentLibraryPath_, file.Substring(familyLibraryPath_.Length).TrimStart(Path.DirectorySeparatorChar)), ".axm");
                if (!File.Exists(templatePath))
                {
                    resultLog_.addFailure(file, "the template " + templatePath + " is missing");
                }
                else
                {
                    resultLog_.addFailure(file, "no FormIt content writer to make " + target);
                }
                fileGenerateFinishEvent?.Invoke(file, false);
            }
        }
    }
}
