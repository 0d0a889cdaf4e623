using System;
using System.Collections.Generic;

namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// Professional quality auto-implemented read-write property "RvtDoc" ensures every state line contains a reference to the loaded and/or displayed Revit document.
    /// Professional quality auto-implemented read-write property "DocSaving" is TRUE during while Revit document is being Saving to file or -sync with central.
    /// Professional quality auto-implemented read-write property "DocSynchronizingWithCentral" is TRUE during while Revit document is being -sunched with central file.
    /// </summary>
    internal class RvtDocumentState
    {
        internal Autodesk.Revit.DB.Document RvtDoc { get; set; }
        internal bool DocSaving { get; set; }
        internal bool DocSynchronizingWithCentral { get; set; }

        /// <summary>
        /// The state of each document lives here, keyed by Document, for the life of the process.
        /// An entry stays until Remove is called for that document.
        /// </summary>
        static private Dictionary<Autodesk.Revit.DB.Document, RvtDocumentState> _states = new Dictionary<Autodesk.Revit.DB.Document, RvtDocumentState>();

        internal static RvtDocumentState GetState(Autodesk.Revit.DB.Document doc)
        {
            RvtDocumentState ret = null;
            try
            {
                // Any exception, such as one from a null key, is swallowed so that callers see
                // null, meaning no state.
                _states.TryGetValue(doc, out ret);
            }
            catch (Exception)
            {
            }
            return ret;
        }

        internal static void Add(Autodesk.Revit.DB.Document doc)
        {
            // Add is idempotent: a second call for the same document keeps the existing state and
            // its flags.
            RvtDocumentState state = GetState(doc);
            if (null == state)
            {
                state = new RvtDocumentState();
                state.RvtDoc = doc;
                _states.Add(doc, state);
            }
        }

        internal static void Remove(Autodesk.Revit.DB.Document doc)
        {
            _states.Remove(doc);
        }

        internal static bool HasStateFor(Autodesk.Revit.DB.Document doc)
        {
            return _states.ContainsKey(doc);
        }
    }
}
