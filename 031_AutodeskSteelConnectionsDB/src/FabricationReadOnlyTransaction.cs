/*
 * Opens a read-only DocumentAccess on the steel document attached to a Revit document and joins
 * the shared TransInfo nesting counter that the write transactions also check. Disposing closes
 * the access and either decrements that counter or, for the outermost level, clears it.
 */
using System;
using Autodesk.AdvanceSteel.DocumentManagement;


namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// Helper class for starting a transaction that does not generate a Revit undo entry.
    /// </summary>
    class FabricationReadOnlyTransaction: IDisposable
    {
        /// <summary>
        /// If the document has no attachments, _da stays null and Dispose does nothing.
        /// </summary>
        public FabricationReadOnlyTransaction(Autodesk.Revit.DB.Document doc)
        {
            _att = SteelModelManager.Instance.GetAttachments(doc);

            if (_att != null)
            {
                SteelAttDocument.TransactionInfo ti = _att.TransInfo;

                // Nested inside any open transaction, only Embedded is raised; the outer ReadOnly
                // flag is kept.
                if (ti != null)
                {
                    ti.Embedded++;
                }
                else
                {
                    _att.TransInfo = new SteelAttDocument.TransactionInfo { ReadOnly = true, Embedded = 1 };
                }

                Document asDoc = _att.ASDoc;
                // The false argument turns off change propagation for this access.
                _da = new DocumentAccess(asDoc, true, false);
            }
        }

        private void FinishTransaction()
        {
            if (_da != null)
            {
                try
                {
                    _da.Dispose();

                    SteelAttDocument.TransactionInfo ti = _att.TransInfo;

                    if (ti != null)
                    {
                        // Embedded of 1 marks the outermost level, e.g. two nested read-only
                        // transactions go 2 to 1, then to null.
                        if (ti.Embedded == 1)
                        {
                            _att.TransInfo = null;
                        }
                        else
                        {
                            ti.Embedded--;
                        }
                    }
                    else
                    {
                        SCAssert.Assert(false, "Missing transaction information.");
                    }
                }
                catch (Exception)
                {
                    // Nulling _da before rethrowing turns any later finish call into a no-op.
                    _da = null;
                    throw;
                }

                _da = null;
            }
        }

        private DocumentAccess _da;
        private SteelAttDocument _att;

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes FinishTransaction run at most once across repeated Dispose calls.
            if (!disposedValue)
            {
                FinishTransaction();

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

    }
}
