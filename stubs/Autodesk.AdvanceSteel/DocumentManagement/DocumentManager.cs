// Stand-in for the steel modelling library: the open steel documents and the current one, whose database new objects go to.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AdvanceSteel.DocumentManagement
{
    public static class DocumentManager
    {
        private static readonly List<Document> s_documents = new List<Document>();
        private static Document s_current;
        private static AutoCAD.DatabaseServices.Database s_working;

        public static Document GetCurrentDocument() => s_current;

        public static void SetCurrentDocument(Document document)
        {
            s_current = document;
            s_working = null;
        }

        public static List<Document> GetAllDocuments() => s_documents.ToList();

        /// <summary>The working database: the one made working last, else the current document's.</summary>
        public static CADLink.Database.Database GetCurrentDatabase() => (s_working ?? s_current?.CurrentCADDatabase) as CADLink.Database.Database;

        /// <summary>Closes the database in every document that has it open; a document left with none closes.</summary>
        public static void DestroyDatabase(AutoCAD.DatabaseServices.Database database)
        {
            foreach (var document in s_documents.Where(d => d.Holds(database)).ToList())
            {
                document.Remove(database);
                if (document.CurrentCADDatabase == null)
                {
                    s_documents.Remove(document);
                    if (s_current == document)
                        s_current = null;
                }
            }
            if (s_working == database)
                s_working = null;
        }

        /// <summary>Stand-in plumbing: makes the database the working one, opening a document for it when none has it.</summary>
        internal static void MakeCurrent(AutoCAD.DatabaseServices.Database database)
        {
            var document = s_documents.FirstOrDefault(d => d.Holds(database));
            if (document == null)
            {
                if (s_current != null)
                {
                    s_working = database;
                    return;
                }
                document = new Document { CurrentCADDatabase = (CADLink.Database.Database)database };
                s_documents.Add(document);
            }
            document.CurrentCADDatabase = (CADLink.Database.Database)database;
            SetCurrentDocument(document);
        }

        /// <summary>Stand-in plumbing: opens a new document on the database and makes it current.</summary>
        internal static void OpenDocument(CADLink.Database.Database database)
        {
            var document = s_documents.FirstOrDefault(d => d.Holds(database));
            if (document == null)
            {
                document = new Document { CurrentCADDatabase = database };
                s_documents.Add(document);
            }
            document.CurrentCADDatabase = database;
            SetCurrentDocument(document);
        }
    }
}
