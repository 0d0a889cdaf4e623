/*
 * Drives the progress dialog for opening a cloud model that may link to other files. Callers get
 * one indicator callback per file path. startDownload or startLoad pushes a path's indicators onto
 * a stack, and finishLoad pops them and marks each popped file as 100% loaded. Only the host
 * file's progress also feeds the main bar, where download and load share the range 0 to 100 in a
 * fixed split. Optionally, chosen Revit task dialogs that appear during the open are closed
 * automatically and shown as failures, until the next Idling event unhooks the handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms.Integration;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.CloudWorksharing.UI.Views;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.CloudWorksharing.UI.DataOperations;
public class OpenModelUI
{
    private const double sPartialDownloadPortionInOpen = .3;
    private const double sFullDownloadPortionInOpen = .5;
    /// <summary>
    /// This is the result passed to TaskDialogShowingEventArgs.OverrideResult to dismiss the
    /// dialog.
    /// </summary>
    private const int IDCLOSE = 8;
    private UIApplication mUIApp;
    private Autodesk.Revit.ApplicationServices.Application mApp;
    private string mHostPath = string.Empty;
    private CollaborationOpenDialog mOpenDialog;
    private Action<double, bool> mMainIndicator;
    /// <summary>
    /// Each entry is keyed by a file path and holds a pair of callbacks: a download callback, which
    /// is null when the entry came from startLoad, and a load callback.
    /// </summary>
    private Stack<KeyValuePair<string, KeyValuePair<Action<bool,double,double,double>, Action<double>>>> mSubIndicators;
    public OpenModelUI(UIApplication app, string hostPath, bool includeDownload, bool fullDownload, bool hookDialogShowingEvent, bool isSingleUser = false)
    {
        mUIApp = app;
        mApp = app.Application;
        mHostPath = hostPath;
        mMainIndicator = createMainIndicator(includeDownload, fullDownload);
        mSubIndicators = new Stack<KeyValuePair<string, KeyValuePair<Action<bool, double, double, double>, Action<double>>>>();
        mOpenDialog = CollaborationOpenDialog.Instance(mUIApp.MainWindowHandle);
        // The LT product is always treated as single-user.
        mOpenDialog.isSingleUser = isSingleUser || app.Application.Product == Autodesk.Revit.ApplicationServices.ProductType.LT;
        mOpenDialog.SetHostName(getFileName(hostPath));
        // When the dialog closes, mOpenDialog is cleared. Every later update goes through ?. and
        // does nothing.
        mOpenDialog.PostCloseAction = dialogClosed;
        mOpenDialog.EnsureLoaded();


        if (hookDialogShowingEvent)
        {
            // Dialogs are intercepted only until the next Idling event, when unregisterEvent
            // detaches both handlers.
            mUIApp.DialogBoxShowing += handleDialogBoxShowing;
            mUIApp.Idling += unregisterEvent;
        }
    }

    /// <summary>
    /// Reuses this object for another host path. It resets the main indicator and the stack but
    /// does not hook the dialog events again.
    /// </summary>
    public void recycle(string hostPath, bool includeDownload, bool fullDownload)
    {
        mHostPath = hostPath;
        mMainIndicator = createMainIndicator(includeDownload, fullDownload);
        mSubIndicators = new Stack<KeyValuePair<string, KeyValuePair<Action<bool, double, double, double>, Action<double>>>>();
        mOpenDialog = CollaborationOpenDialog.Instance(mUIApp.MainWindowHandle);
        mOpenDialog.SetHostName(getFileName(hostPath));

    }

    public Action<bool, double, double, double> startDownload(string path)
    {
        var equalsHostPath = string.Equals(path, mHostPath, StringComparison.CurrentCultureIgnoreCase);
        // If the top entry has the same path (ignoring case), its existing download callback is
        // returned. This keeps that file's accumulated size.
        if (mSubIndicators.Count > 0)
        {
            var current = mSubIndicators.Peek();
            if (string.Equals(current.Key, path, StringComparison.CurrentCultureIgnoreCase))
            {
                return current.Value.Key;
            }
        }
        mSubIndicators.Push(new KeyValuePair<string, KeyValuePair<Action<bool, double, double, double>, Action<double>>>(
            path,
            new KeyValuePair<Action<bool, double, double, double>, Action<double>>(
                createDownloadIndicator(path,equalsHostPath),
                createLoadIndicator(path,equalsHostPath))));

        return mSubIndicators.Peek().Value.Key;
    }

    public Action<double> startLoad(string path, bool isHost)
    {
        if (mSubIndicators.Count > 0)
        {
            var current = mSubIndicators.Peek();
            if (string.Equals(current.Key, path, StringComparison.CurrentCultureIgnoreCase))
            {
                return current.Value.Value;
            }
        }
        // A load-only entry has no download callback.
        mSubIndicators.Push(new KeyValuePair<string, KeyValuePair<Action<bool, double, double, double>, Action<double>>>(path, new KeyValuePair<Action<bool, double, double, double>, Action<double>>(null, createLoadIndicator(path,isHost))));
        return mSubIndicators.Peek().Value.Value;
    }

    public void finishLoad(string path)
    {
        // Pops entries until the given path is reached, and sets each popped file to 100% loaded.
        // Nested files that are still open therefore finish with it. If the path is not on the
        // stack, the whole stack is emptied.
        while (mSubIndicators.Count > 0)
        {
            var top = mSubIndicators.Pop();
            top.Value.Value(100);
            if (string.Equals(top.Key, path, StringComparison.CurrentCultureIgnoreCase))
            {
                break;
            }
        }
    }

    public void UpdateErrorMessage(string msg, string detailMsg=null)
    {
        mOpenDialog?.UpdateErrorMessage(msg, detailMsg);
    }

    public void UpdateTroubleshootHyperlinkText(string msg)
    {
        mOpenDialog?.UpdateTroubleshootHyperlinkText(msg);
    }

    public void setFailure(TroubleshootingExceptionTypes exceptionType = TroubleshootingExceptionTypes.StandardException)
    {
        mOpenDialog?.setFailure();
        mOpenDialog?.SetErrorType(exceptionType);
    }

    public void SetErrorType(TroubleshootingExceptionTypes ex)
    {
        mOpenDialog?.SetErrorType(ex);
    }

    void dialogClosed()
    {
        mOpenDialog = null;
    }

    public void Close()
    {
        mOpenDialog?.CloseWindow(false);
    }

    private Action<bool, double, double, double> createDownloadIndicator(string path, bool isHost)
    {
        var accumulatedSize = 0.0;
        // Reports arrive as increments, so the size is summed across calls. For example, with
        // totalSize 200, increments of 50 and then 100 give 25% and then 75%. Once the sum passes
        // the total, the result stays at 100%, and a totalSize of zero gives 0%.
        return (fullDownload, speed, finishSizeSinceLastReport, totalSize) =>
        {
            accumulatedSize += finishSizeSinceLastReport;
            var percent = totalSize > 0 ? (totalSize < accumulatedSize ? 1 : accumulatedSize / totalSize) * 100 : 0.0;
            mOpenDialog?.UpdateDownloadProgress(isHost,fullDownload, getFileName(path), percent, speed, totalSize - accumulatedSize);
            if (isHost)
            {
                mMainIndicator(percent, true);
            }
        };
    }

    private Action<double> createLoadIndicator(string path, bool isHost)
    {
        return percent =>
        {
            mOpenDialog?.UpdateLoadProgress(isHost,getFileName(path), percent);
            if (isHost)
            {
                mMainIndicator(percent, false);
            }
        };
    }

    private Action<double, bool> createMainIndicator(bool includeDownload, bool fullDownload)
    {
        // With full download, downloading fills 0–50 of the main bar. With partial download it
        // fills 0–30, and without download it fills nothing.
        var downloadPortion = includeDownload ?
            (fullDownload ? sFullDownloadPortionInOpen : sPartialDownloadPortionInOpen) :
            0;
        return (percent, inDownload) =>
         {
             // For example, with partial download, a download at 50% shows 15. A load at 50% shows
             // 30 + 0.7·50 = 65.
             var mainPercent = inDownload ?
                  downloadPortion * percent :
                  downloadPortion * 100 + (1 - downloadPortion) * percent;
             mOpenDialog?.UpdateMainProgress(mainPercent);
         };
    }


    private static char[] dirSeparatorChars = new char[]
    {
        Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar
    };
    private static string getFileName(string filePath)
    {
        // LastIndexOfAny returns -1 when there is no separator, so the whole string is returned.
        // For "a/b/c.rvt" the result is "c.rvt".
        return filePath.Substring(filePath.LastIndexOfAny(dirSeparatorChars) + 1);
    }

    private static readonly HashSet<string> mAllowedTaskDialogId = new HashSet<string>()
    {
        "TaskDialog_Operate_Rollback_Incompatible_Model",
        "TaskDialog_Central_Model_Not_Found",
        "TaskDialog_Autodesk_360_Authorization",
        "TaskDialog_Cannot_Open_Both_Central_Model_And_Local_Model",
        "TaskDialog_Copied_Central_Model"
    };

    private void handleDialogBoxShowing(object sender, DialogBoxShowingEventArgs args)
    {
        // Only listed task dialogs are handled, and only while the progress dialog is still open.
        // The dialog's message becomes the error text, the open is marked as failed, and the task
        // dialog is closed. If closing it fails, a note is written to the journal.
        if (mOpenDialog != null && args is TaskDialogShowingEventArgs ta)
        {
            if (mAllowedTaskDialogId.Contains(ta.DialogId))
            {
                UpdateErrorMessage(ta.Message);
                setFailure();
                var success = ta.OverrideResult(IDCLOSE);
                if (!success)
                {
                    mUIApp.Application.WriteJournalComment($"OpenModelScope warning: Failed to dismiss dialog {ta.DialogId}", false);
                }

            }
        }


    }
    private void unregisterEvent(object sender, IdlingEventArgs args)
    {
        mUIApp.DialogBoxShowing -= handleDialogBoxShowing;
        mUIApp.Idling -= unregisterEvent;
    }

}
