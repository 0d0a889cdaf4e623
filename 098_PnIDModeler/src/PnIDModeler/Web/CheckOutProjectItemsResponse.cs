/*
 * Holds a check-out result in one of two forms, chosen by the constructor used: a parsed info
 * object, or the path of a temporary file. Open reads that file and Dispose deletes it.
 */
namespace PnIDModeler.Web
{
    using System.IO;

    using Autodesk.ProcessPower.P360;
    using Autodesk.ProcessPower.P360.Data;

    public class CheckOutProjectItemsResponse : P360Response
    {
        CheckOutProjectItemsInfo m_chkinf;
        /// <summary>
        /// Stays empty when the instance is built from info, so Open and Dispose find no such file
        /// and do nothing.
        /// </summary>
        string m_fname = string.Empty;

        internal CheckOutProjectItemsResponse(CheckOutProjectItemsInfo chkinfo)
        {
            m_chkinf = chkinfo;
        }

        public CheckOutProjectItemsInfo CheckOutInfo {
            get {
                return m_chkinf;
            }
        }

        internal CheckOutProjectItemsResponse(string fname)
        {
            m_fname = fname;
        }

        public override void Dispose()
        {
            try
            {
                // Any error while deleting is swallowed, so Dispose never throws.
                if (m_fname != null && System.IO.File.Exists(m_fname))
                {
                    System.IO.File.Delete(m_fname);
                }
            }
            catch { }
        }

        public string FileName
        {
            get
            {
                return m_fname;
            }
        }

        public Stream Open()
        {
            if (m_fname != null && System.IO.File.Exists(m_fname))
            {
                return new FileStream(m_fname, FileMode.Open, FileAccess.Read);
            }

            // Returns null rather than throwing when there is no file, so callers must check the
            // result.
            return null;
        }
    }
}
