/*
 * Loads a terrain from a local zip of an LMV package. The zip is extracted into a temp folder
 * named after it, and the shared LMVFile loader then parses that folder.
 */
using System.IO;
using System.IO.Compression;
using SiteLinker.ADP;

namespace SiteLinker
{
    public class LMVZipFile : LMVFile
    {
        public LMVZipFile(string fullPath) : base(fullPath)
        {
        }

        public override void Load()
        {
            string unzipFilePath = Path.GetTempPath() + Path.GetFileNameWithoutExtension(FullPath);
            UnzipFile(unzipFilePath);
            Load(unzipFilePath);
        }
        private void UnzipFile(string outputPath)
        {
            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(FullPath))    //archive will be closed automatically after using scope
                {
                    // ExtractToDirectory throws when a file it would write already exists, so a
                    // folder left from an earlier load is deleted and recreated.
                    if (Directory.Exists(outputPath))
                    {
                        Directory.Delete(outputPath, true);
                    }
                    Directory.CreateDirectory(outputPath);

                    archive.ExtractToDirectory(outputPath);
                }
            }
            catch (PathTooLongException e)
            {
                ErrorHandlingUtils.GetInstance().ShowLinkError(ErrorType.PathTooLong, e.Message);
                throw new AbortSiteLinkException(e.Message);
            }
        }
    }
}
