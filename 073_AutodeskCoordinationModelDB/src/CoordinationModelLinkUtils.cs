using System.Text.RegularExpressions;

namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// Rules of cloud coordination model links.
    /// </summary>
    public static class CoordinationModelLinkUtils
    {
        // An item (lineage) urn of the cloud document service, e.g. "urn:adsk.wipprod:dm.lineage:AbC-12_x".
        private static readonly Regex s_fileId = new Regex(@"^urn:adsk\.[a-z0-9]+:(dm\.lineage|fs\.file):[A-Za-z0-9_.\-]+$");

        public static bool IsValidAutodeskDocsFileId(string fileId)
        {
            return !string.IsNullOrEmpty(fileId) && s_fileId.IsMatch(fileId);
        }
    }
}
