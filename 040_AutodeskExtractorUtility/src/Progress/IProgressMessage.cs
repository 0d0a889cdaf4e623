/*
 * Defines progress contracts: one supplies title and message text, another accepts numeric
 * progress values.
 */
using System;

namespace Autodesk.ExtractorUtility.Progress
{
    public interface IProgressMessage
    {
        string GetMessage();
        string GetTitle();
    }

    public interface IProgressReceiver
    {
        void UpdateProgress(double value);
    }
}
