/*
 * Turns Revit ProgressChanged events, which may be nested, into a single rising percent between 0
 * and 100, using a chain of ProgressMeter objects. start subscribes and creates the root meter.
 * Each Started stage pushes a child meter, and each Finished stage closes the child and returns to
 * its parent. finish unsubscribes and can report the root's closing value. A percent is passed to
 * the overridable report only when it has risen by at least cReportGranularity since the last one.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.CloudWorksharing.UI.DataOperations;
using Application = Autodesk.Revit.ApplicationServices.Application;

public abstract class ProgressHandler
{
    protected const double cReportGranularity = 0.1;
    protected Application mApp;
    string mOperationDescription;
    ProgressMeter mCurrentMeter;
    double mReportedPercent;

    protected ProgressHandler(Application app)
    {
        mApp = app;
    }

    protected void start(string operationDescription)
    {
        mApp.ProgressChanged += handleProgressChange;
        mOperationDescription = operationDescription;
        mCurrentMeter = new ProgressMeter(null, 0, 1);
        // Starting from -1 ensures the initial report(0) passes the granularity test.
        mReportedPercent = -1;
        reportProgress(0);
    }

    protected void finish(bool report = true)
    {
        mApp.ProgressChanged -= handleProgressChange;
        if (report &&
            mCurrentMeter != null)
        {
            reportProgress(mCurrentMeter.close());
        }
    }

    protected virtual void report(double percent)
    {
        var infoString = $"ProgressBarTesting - {mOperationDescription}: {percent}";
        mApp.WriteJournalComment(infoString, true);
    }

    void handleProgressChange(object sender, ProgressChangedEventArgs args)
    {
        if (args.Stage == ProgressStage.Started)
        {
            // The new child meter covers part of what remains of the current meter. See
            // ProgressMeter.
            mCurrentMeter = new ProgressMeter(mCurrentMeter, args.LowerRange, args.UpperRange);
        }
        else if (args.Stage == ProgressStage.RangeChanged)
        {
            mCurrentMeter.updateRange(args.LowerRange, args.UpperRange, args.Position);
        }
        var percent = mCurrentMeter.moveTo(args.Position);
        if (args.Stage == ProgressStage.Finished)
        {
            percent = mCurrentMeter.close();
            mCurrentMeter = mCurrentMeter.Parent;
        }
        reportProgress(percent);
    }

    void reportProgress(double percent)
    {
        // Decreases and rises of less than 0.1 are dropped. For example, after 12.0 has been
        // reported, 12.05 is skipped and 12.1 is reported.
        if (percent - mReportedPercent >= cReportGranularity)
        {
            report(percent);
            mReportedPercent = percent;
        }
    }
}
