/*
 * Shows the connection's pages in a modeless JointDialog kept above the Revit main window, and
 * sends change requests through a ModelessUIManager. MakeRequest queues a RequestChangeInfo and
 * asks the manager for access; AccessGranted later drains that queue, either writing parameters
 * back or showing a warning. While the dialog is open, DocumentEventsHandler listens to
 * SteelConnection.DocStatusChanged. It force-closes the dialog on any document change except
 * committed transactions from the add-in's own idling parameter or code-check updates. Every close
 * (user, Escape key or forced) ends in OnDialogClosed, which unsubscribes, unregisters from the
 * manager, disposes the dialog and frees resources.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.SteelConnectionsDB;
using Autodesk.SteelConnectionsDB.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using WF = System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Events;

namespace Autodesk.SteelConnectionsUI
{
    public class SteelConnectionPagesHandlerModeless : SteelConnectionHandler, IModelessUI
    {
        private JointDialog? _jointDialog;
        /// <summary>
        /// Holds requests from MakeRequest until AccessGranted runs, which copies and then clears
        /// it.
        /// </summary>
        private List<RequestChangeInfo> _requestIds;
        /// <summary>
        /// Set by ForceCloseDialog before closing, so OnDialogClosed can tell a forced close from a
        /// user close.
        /// </summary>
        private bool _forceClosed;
        internal Guid ModelessID { get; set; }
        internal ModelessUIManager? ModelessUIManager { get; set; }
        /// <summary>
        /// Keeps the DocStatusChanged handler from being subscribed twice or removed when it was
        /// never added.
        /// </summary>
        private bool _isEventEnabled;

        public SteelConnectionPagesHandlerModeless(Autodesk.Revit.DB.Document document, Guid guid, StructuralConnectionHandler connection)
            : base(document, guid, connection)
        {
            _jointDialog = null;
            _forceClosed = false;
            ModelessID = Guid.Empty;
            ModelessUIManager = null;
            _requestIds = new List<RequestChangeInfo>();
        }

        protected override bool ShowConnectionPages()
        {
            bool bRetVal = false;
            bool bCloseDialog = true;
            // While a batch copy task runs on this connection, no dialog is created and a warning
            // is shown instead; bCloseDialog stays true, so the UI is unregistered below.
            if (!HelperMethods.IsTaskOfTypeXInProgressForSteelElement(_doc,
                 ConnectionGuid, SteelElementChangeType.BatchCopy))
            {
                _jointDialog = new JointDialog(this, _doc);
                if (_jointDialog.IsValid)
                {
                    bRetVal = true;

                    // Set the owner window of the dialog
                    // so that it is kept above Revit window all the time.
                    IntPtr ptrRevitHwnd = Process.GetCurrentProcess().MainWindowHandle;
                    // Without a main window handle, the dialog is shown unowned and gets no Escape
                    // handler.
                    if (ptrRevitHwnd != IntPtr.Zero)
                    {
                        var helper = new System.Windows.Interop.WindowInteropHelper(_jointDialog);
                        helper.Owner = ptrRevitHwnd;
                        _jointDialog.KeyUp += (sender, e) =>
                        {
                            if (null != e)
                            {
                                if (e.Key == Key.Escape)
                                {
                                    _jointDialog.Close();
                                }
                            }
                        };
                    }

                    _jointDialog.Closed += OnDialogClosed;
                    _jointDialog.Show();
                    // Events are subscribed only once the dialog is shown, and clearing
                    // bCloseDialog keeps its registration alive.
                    EnableEvents();
                    bCloseDialog = false;
                }
            }
            else
            {
                SteelModelManager.Instance.UIProxy?.DisplayWarning(Autodesk.SteelConnectionsDB.Properties.Resources.RvtExtWarning_TaskInProgressTitle,
                    RvtExtWarnings.ModificationOfConnectionParametersIsNotAllowedWarning,
                    Autodesk.SteelConnectionsDB.Properties.Resources.RvtExtWarning_TaskInProgressAddInfo);
            }

            // Covers both the batch-copy case and a dialog that reported itself invalid.
            if (bCloseDialog && ModelessUIManager != null)
            {
                ModelessUIManager.UnregisterUI(ModelessID);
            }

            return bRetVal;
        }

        private void EnableEvents()
        {
            if (!_isEventEnabled)
            {
                SteelConnection.DocStatusChanged += DocumentEventsHandler;
                _isEventEnabled = true;
            }
        }

        private void DisableEvents()
        {
            if (_isEventEnabled)
            {
                SteelConnection.DocStatusChanged -= DocumentEventsHandler;
                _isEventEnabled = false;
            }
        }

        private void DocumentEventsHandler(EventArgs? args)
        {
            // Null arguments, and arguments of any other type, skip this block and force the
            // dialog closed at the end.
            if (args != null && args is DocumentChangedEventArgs)
            {
                DocumentChangedEventArgs revitOpArgs = args as DocumentChangedEventArgs;
                IList<string> transactionNames = revitOpArgs.GetTransactionNames();

                // Any operation other than a committed transaction, such as an undo or redo,
                // closes the dialog.
                if (revitOpArgs.Operation != UndoOperation.TransactionCommitted)
                {
                    ForceCloseDialog();
                    return;
                }

                if (transactionNames.Contains(CodeCheckUtils.IdlingTransactionName_UpdateParameters) ||
                     transactionNames.Contains(CodeCheckUtils.IdlingTransactionName_SetCodeCheckStatus))
                {
                    /// Don't close the dialog only if the document changed event is raised while
                    /// executing idling commands by the addin to update parameters or code check status.
                    return;
                }

            }

            // Reached by every committed transaction that is not one of the two idling
            // transactions.
            ForceCloseDialog();
        }

        private void OnDialogClosed(object? sender, EventArgs e)
        {
            // Only a user close hands the foreground back to Revit; after a forced close the
            // foreground is left as it is.
            if (!_forceClosed)
            {
                IntPtr ptrRevitHwnd = Process.GetCurrentProcess().MainWindowHandle;
                if (ptrRevitHwnd != IntPtr.Zero)
                {
                    NativeMethods.SetForegroundWindow(ptrRevitHwnd);
                }
            }

            CloseDialog();
            FreeResources();
        }

        /// <summary>
        /// Events are removed first so no further document change reaches this handler.
        /// Unregistering happens only while a dialog exists, and its exceptions are swallowed so
        /// that disposal still runs.
        /// </summary>
        public void CloseDialog()
        {
            DisableEvents();
            try
            {
                if (_jointDialog != null && ModelessUIManager != null)
                {
                    ModelessUIManager.UnregisterUI(ModelessID);
                }
            }
            catch (Exception) { }

            if (_jointDialog != null)
            {
                _jointDialog.Dispose();
                _jointDialog = null;
            }
        }

        /// <summary>
        /// Close raises Closed, which runs OnDialogClosed for the cleanup; the flag is set before
        /// that call so the handler already sees it.
        /// </summary>
        public void ForceCloseDialog()
        {
            _forceClosed = true;
            if (_jointDialog != null)
            {
                _jointDialog.Close();
            }
        }


        /// <summary>
        /// A request that arrives with no open dialog or no manager is dropped, and any exception
        /// is swallowed.
        /// </summary>
        internal override void MakeRequest(RequestId reqType, ChangeInfo_BasicChange? changeInfo)
        {
            try
            {
                if (_jointDialog != null && ModelessUIManager != null)
                {
                    RequestChangeInfo requestInfo = new()
                    {
                        _changeInfo = changeInfo,
                        _requestType = reqType
                    };
                    _requestIds.Add(requestInfo);
                    ModelessUIManager.RequestAccess(ModelessID);
                }
            }
            catch (Exception)
            {
            }
        }

        public void AccessGranted()
        {
            // Working on a copy lets MakeRequest add to _requestIds during processing without
            // changing the list being enumerated; those additions wait for the next grant.
            List<RequestChangeInfo> requestIds = new List<RequestChangeInfo>();
            requestIds.AddRange(_requestIds);
            _requestIds.Clear();
            foreach (RequestChangeInfo requestId in requestIds)
            {
                // Each request has its own try block, so one failure shows its message and the
                // remaining requests still run.
                try
                {
                    switch (requestId._requestType)
                    {
                        // Both cases write the dialog's pending changes into the Revit element
                        // through UpdateParameters.
                        case RequestId.Deleted:
                        case RequestId.BottomPlateChanged:
                            {
                                // if user made some modifications in PropertySheet, 
                                // they need to be stored in Revit element (when hiding the dialog)
                                UpdateParameters(_doc, requestId._changeInfo);
                            }
                            break;
                        case RequestId.RotationAngle:
                            {
                                // A rotation angle request only shows this warning; no parameters
                                // are written.
                                WF.MessageBox.Show(HelperMethods.ReadUPS_PRP(120630), HelperMethods.ReadUPS_PRP(21075), WF.MessageBoxButtons.OK, WF.MessageBoxIcon.Warning);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    WF.MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Selection changes are ignored by this handler.
        /// </summary>
        public void SelectionChanged()
        { }

        /// <summary>
        /// Pairs a request type with its optional change info for the queue that AccessGranted
        /// drains.
        /// </summary>
        internal struct RequestChangeInfo
        {
            public RequestId _requestType { get; set; }
            public ChangeInfo_BasicChange? _changeInfo { get; set; }
        }
    }
}
