using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// A fabrication transaction on the steel model that is also a named transaction of the host
    /// document: when the host has none open, one of the given name is started, and it commits or
    /// rolls back with the steel changes.
    /// </summary>
    internal class FabricationTransaction : FabricationOnlyTransaction
    {
        private readonly Transaction _rvtTransaction;

        public FabricationTransaction(Document doc, bool doRollback, string okMessage)
            : this(doc, doRollback, okMessage, true, true) { }

        public FabricationTransaction(Document doc, bool isReadOnly, string name, bool bAskRevit2UpdateGraphics)
            : this(doc, isReadOnly, name, bAskRevit2UpdateGraphics, true) { }

        public FabricationTransaction(Document doc, bool isReadOnly, string name, bool bAskRevit2UpdateGraphics, bool bAllowASChangesPropagation)
            : base(doc, isReadOnly, bAskRevit2UpdateGraphics, bAllowASChangesPropagation)
        {
            if (!isReadOnly && !doc.IsModifiable)
            {
                _rvtTransaction = new Transaction(doc, name);
                _rvtTransaction.Start();
            }
        }

        public override void Commit()
        {
            base.Commit();
            if (_rvtTransaction != null && _rvtTransaction.HasStarted())
                _rvtTransaction.Commit();
        }

        public override void CancelTransaction()
        {
            base.CancelTransaction();
            if (_rvtTransaction != null && _rvtTransaction.HasStarted())
                _rvtTransaction.RollBack();
        }

        /// <summary>
        /// Gives each new steel object of the handles that no host element stands for yet its host
        /// element (or queues it, for a beam); a handle the model does not hold is asserted.
        /// </summary>
        public static void ValidateNewObjects(Document doc, Dictionary<string, System.Guid>.KeyCollection handles)
        {
            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
            if (att == null)
                return;
            var jointIds = new List<ObjectId>();
            var parentsToTouch = new HashSet<string>();
            foreach (string handle in handles.ToList())
            {
                FilerObject fo = FilerObject.GetFilerObjectByHandle(handle);
                SCAssert.Assert(fo != null, "New steel object not in the model: " + handle);
                if (fo != null && att.RevitLink.GetRevitId(handle) == ElementId.InvalidElementId)
                    SteelModelManager.Instance.CreateAssociatedRvtElement(doc, att.DefProvider, att.RevitLink, fo, jointIds, parentsToTouch);
            }
        }
    }
}
