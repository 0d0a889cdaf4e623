using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// The connection whose pages the user interface shows: its document, the steel object's unique id and
    /// the host's connection element. The pages hand their changes back through MakeRequest.
    /// </summary>
    public abstract class SteelConnectionHandler
    {
        protected Document _doc;

        protected SteelConnectionHandler(Document document, Guid guid, StructuralConnectionHandler connection)
        {
            _doc = document;
            ConnectionGuid = guid;
            Connection = connection;
        }

        public Guid ConnectionGuid { get; private set; }

        public StructuralConnectionHandler Connection { get; private set; }

        /// <summary>The result of the joint's last design check, as the design page shows it.</summary>
        public Autodesk.AdvanceSteel.ConstructionTypes.UserAutoConstructionObject.NodeStatus CheckStatus { get; set; }

        /// <summary>Shows the connection's pages; false when they could not be shown.</summary>
        public bool DisplayConnectionPages() => ShowConnectionPages();

        protected abstract bool ShowConnectionPages();

        /// <summary>A change made in the pages: registered with the document's pending changes.</summary>
        internal virtual void MakeRequest(RequestId reqType, ChangeInfo_BasicChange changeInfo) => UpdateParameters(_doc, changeInfo);

        /// <summary>Stores the pages' modifications in the host element: the change runs with the document's pending changes.</summary>
        internal void UpdateParameters(Document doc, ChangeInfo_BasicChange changeInfo)
        {
            if (changeInfo != null)
                ChangesFromRvt.RegisterOrApplyJointDlgChange(doc, changeInfo);
        }

        /// <summary>Lets go of the document and the connection once the pages are closed.</summary>
        protected void FreeResources()
        {
            _doc = null;
            Connection = null;
        }
    }
}
