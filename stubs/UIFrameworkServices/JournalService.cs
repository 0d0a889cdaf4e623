// Stand-in for the host's UI framework services: the journal service, which writes comments into the host's journal.
namespace UIFrameworkServices
{
    public static class JournalService
    {
        public static void outputComment(string comment) => Autodesk.Revit.ApplicationServices.Journal.Write("' " + comment);
    }
}
