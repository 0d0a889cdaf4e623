using Autodesk.ExtractorUtility.Progress;

namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Part complete event happens when data part is completed, 
    /// copy file from temp file to stg DM folder <see cref="IO.FileUtil.CopyFileToFolder"/>
    /// </summary>
    /// <param name="path">File path</param>
    public delegate void PartCompleteDelegate(string path, System.Collections.Generic.Dictionary<string, string> fileProps);

    /// <summary>
    /// Part complete event happens when data part is completed.
    /// </summary>
    /// <param name="msg">Status report message.</param>
    public delegate void PartStatusChanged(StatusReportMsg msg);

    /// <summary>
    /// A unit of work that reports finished parts through events. OnPartComplete takes the same
    /// path and properties as MessageFactory.PartComplete, so a handler can pass them straight on.
    /// </summary>
    public interface ITask
    {
        /// <summary>
        /// Gets the task description
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets a value indicating whether the task is enabled to be run
        /// </summary>
        bool IsEnabled();

        /// <summary>
        /// Starts the execution of the task
        /// </summary>
        void Run();

        /// <summary>
        /// Got task part completed event from translation workers, copy files from temp to destination folder
        /// </summary>
        event PartCompleteDelegate OnPartComplete;

        /// <summary>
        /// Got task part status changed event from translation workers, to notify how is working.
        /// </summary>
        event PartStatusChanged OnPartStatusChanged;

    }
}
