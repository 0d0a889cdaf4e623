// Stand-in for the host's API: the data storage services' note in the host's journal.
namespace Autodesk.Revit.DB.DataStorageServices
{
    public static class JournalService
    {
        public static void outputComment(string comment) => Autodesk.Revit.ApplicationServices.Journal.Write("' " + comment);
    }
}
