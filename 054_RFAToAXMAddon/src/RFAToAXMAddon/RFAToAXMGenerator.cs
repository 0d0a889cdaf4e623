using System;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using AXMContentWriter;

namespace RFAToAXMAddon
{
    /// <summary>
    /// Converts each family file of the family library into content of the conceptual-design program in the content library,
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
        /// Converts the families, each opened through the host's API on the calling thread and loaded into the project made
        /// from the template; the content writer writes its content to the content library's matching .axm path.
        /// </summary>
        public void Generator(Application application, string familyPath, string templatePath)
        {
            var files = familyPath != null ? new[] { familyPath }
                : Directory.GetFiles(familyLibraryPath_, "*.rfa", recursive_ ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            var project = File.Exists(templatePath) ? application.NewProjectDocument(templatePath) : null;
            foreach (var file in files)
            {
                if (canceled_)
                {
                    resultLog_.addFailure(file, "cancelled");
                    continue;
                }
                var target = Path.ChangeExtension(Path.Combine(contentLibraryPath_, file.Substring(familyLibraryPath_.Length).TrimStart(Path.DirectorySeparatorChar)), ".axm");
                var succeeded = false;
                if (project == null)
                {
                    resultLog_.addFailure(file, "the template " + templatePath + " is missing");
                }
                else
                {
                    try
                    {
                        Document family = application.OpenDocumentFile(file);
                        family.LoadFamily(project);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        ContentWriter.Write(family, target);
                        resultLog_.addSuccess(file, target);
                        succeeded = true;
                    }
                    catch (Exception e)
                    {
                        resultLog_.addFailure(file, e.Message);
                    }
                }
                fileGenerateFinishEvent?.Invoke(file, succeeded);
            }
        }
    }
}
