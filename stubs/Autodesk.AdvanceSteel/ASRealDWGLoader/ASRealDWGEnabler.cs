// Stand-in for the steel drawing host: makes a drawing database current and keeps its undo marks. The drawing host is not rebuilt: an undo mark is the model as it stood, and undo puts it back.
using Autodesk.AdvanceSteel.DocumentManagement;

namespace Autodesk.AdvanceSteel.ASRealDWGLoader
{
    public class ASRealDWGEnabler
    {
        /// <summary>Starts the host on its default database, which becomes current.</summary>
        public ASRealDWGEnabler(AutoCAD.DatabaseServices.Database defaultDatabase, bool readOnly)
        {
            SetCurrentDatabase(defaultDatabase);
        }

        /// <summary>Makes the database current, in the document that has it open, or in a new one.</summary>
        public void SetCurrentDatabase(AutoCAD.DatabaseServices.Database database) => DocumentManager.OpenDocument((CADLink.Database.Database)database);

        public bool EnableUndo(AutoCAD.DatabaseServices.Database database) => database != null;

        public bool MarkUndoStart(AutoCAD.DatabaseServices.Database database)
        {
            database.MarkUndoStart();
            return true;
        }

        public bool MarkUndoEnd(AutoCAD.DatabaseServices.Database database) => database != null;

        /// <summary>Puts the database back as it stood at the start of the last marks.</summary>
        public bool Undo(AutoCAD.DatabaseServices.Database database, int steps) => database.Undo(steps);
    }
}
