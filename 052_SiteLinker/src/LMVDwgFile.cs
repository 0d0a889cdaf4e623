/*
 * Loads a terrain from a cloud DWG. Desktop Connector translates the DWG to an SVF package in a
 * per-file temp folder, the folder is optionally zipped, and the shared LMVFile loader then parses
 * it; the size comes from the drive's FileSize property.
 */
using System.IO;
using SiteLinker.ADP;
using Autodesk.Revit.DB;

namespace SiteLinker
{
    public class LMVDwgFile : LMVFile
    {
        AutodeskDriveWrapper drive;
        private bool m_exportLmvToLocalZip;

        public LMVDwgFile(string fullPath, bool exportLmvToLocalZip) : base(fullPath)
        {
            // The wrapper constructor reports failure and throws when Desktop Connector is too old
            // or has no BIM docs drive, so construction fails before any load is tried.
            drive = new AutodeskDriveWrapper();
            m_exportLmvToLocalZip = exportLmvToLocalZip;
        }

        public override void Load()
        {
            string path = ExternalFileUtils.GetFileBasedTempFolder(FullPath);
            var clkDownload = new ADPWorker.Timer();
            drive.DownloadLMV(FullPath, path);
            clkDownload.Report(ADPWorker.Key.INFO_CLK_BUBBLE_RETRIEVE);


            //Here is a code to create zip file before parsing lmv files.
            if (m_exportLmvToLocalZip)
            {
                string fileName = Path.GetFileNameWithoutExtension(FullPath);
                string lmvFilePath = @"c:\linkTopoLmv\";
                if (!Directory.Exists(lmvFilePath))
                {
                    Directory.CreateDirectory(lmvFilePath);
                }
                string lmvFileFullPath = lmvFilePath + fileName + ".zip";
                // ZipFile.CreateFromDirectory throws if the target already exists, so an earlier
                // zip with the same file name is removed first.
                if (File.Exists(lmvFileFullPath))
                {
                    File.Delete(lmvFileFullPath);
                }
                System.IO.Compression.ZipFile.CreateFromDirectory(path, lmvFileFullPath, System.IO.Compression.CompressionLevel.NoCompression, false);
            }

            var clkParseLmv = new ADPWorker.Timer();
            base.Load(path);
            clkParseLmv.Report(ADPWorker.Key.INFO_CLK_PARSE_LMV);
        }

        protected override void GetSize()
        {
            object val = drive.GetProperty(FullPath, AutodeskDriveWrapper.PropertyString.FileSize);
            Size = double.Parse(val.ToString());
        }
    }
}
