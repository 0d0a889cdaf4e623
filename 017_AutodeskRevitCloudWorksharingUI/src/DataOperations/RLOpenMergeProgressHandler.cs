/*
 * Reports progress of the merge step of a reload-latest operation on cloud models through a
 * callback. Progress events are only subscribed between a cloud model's synchronizing and
 * synchronized events. At the end, state resets so the next sync starts fresh. Percentages
 * reported before merging are remembered, and merge progress is rescaled from that point to a 0–1
 * fraction.
 */
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.CloudWorksharing.UI.DataOperations;
public class RLOpenMergeProgressHandler : ProgressHandler
{
    private bool mStarted = false;
    private bool mIsInOpenMerge = false;
    //since in the open operation, the open merge is the last step, we need to hide some of the percentage before the open merge
    //currently, we hide everything before the open merge
    private double mHidenPercent = 0;
    private Action<double> mReportAction;
    public RLOpenMergeProgressHandler(Application app, Action<double> reportAction)
        : base(app)
    {
        mReportAction = reportAction;

        app.DocumentSynchronizingWithCentral += (sender, args) =>
        {
            if (args.Document.IsModelInCloud)
            {
                // Subscribing only for cloud models keeps local syncs from driving this handler.
                app.WorksharedOperationProgressChanged += handleProgressChanged;
            }
        };
        app.DocumentSynchronizedWithCentral += (sender, args) =>
        {
            if (args.Document.IsModelInCloud)
            {
                app.WorksharedOperationProgressChanged -= handleProgressChanged;
                // Resetting here also covers syncs whose progress events never switched away from
                // reload-latest.
                finish(false);
                mStarted = false;
                mIsInOpenMerge = false;
                mHidenPercent = 0;
            }
        };
    }

    private void handleProgressChanged(object sender, WorksharedOperationProgressChangedEventArgs args)
    {
        if (args is DocumentReloadLatestProgressChangedEventArgs reloadArg)
        {
            // Merging can switch on after start; only merge-phase progress reaches the callback.
            mIsInOpenMerge = reloadArg.IsMerging;
            if (!mStarted)
            {
                start(string.Format("RL.OpenMerge - {0}", reloadArg.Location));
                mStarted = true;
            }
        }
        else
        {
            // Any other progress type ends the reload-latest phase.
            if (mStarted)
            {
                finish();
                mStarted = false;
                mIsInOpenMerge = false;
                mHidenPercent = 0;
            }
        }
    }

    protected override void report(double percent)
    {
        if (mStarted && mIsInOpenMerge)
        {
            // The pre-merge percent becomes zero, e.g. hidden 60 and percent 80 give 100*20/40 =
            // 50, reported as 0.5.
            var adjustedPercent = mHidenPercent >= 100 ? 100 : 100 * (percent - mHidenPercent) / (100 - mHidenPercent);
            mReportAction(adjustedPercent / 100);
        }
        else
        {
            // The latest pre-merge percent becomes the baseline hidden from the callback.
            mHidenPercent = percent;
        }
    }

}
