using System;

namespace Autodesk.Revit.CloudWorksharing.UI.DataOperations
{
    /// <summary>
    /// Handle to open progress reports. Nested instances of this class track revit linked loads.
    /// <remarks>We use sequential progress reporters for the central model, related files,
    /// and child links.</remarks>
    /// <remarks>A reported progress of 100% is an indication of successfully finishing the task,
    /// progress less then 100% indicates that the task shall be canceled.</remarks>
    /// <seealso cref="ProgressHandler"/>
    /// </summary>
    public class LoadDocumentProgressHandler : ProgressHandler
    {
        /// <summary>
        /// When null, report falls back to the base class behavior.
        /// </summary>
        private Action<double> mReportAction;

        /// <summary>
        /// Returns the model for which the progress is being handled.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        public string Path { get; private set; }

        /// <summary>
        /// Returns this handler's parent open progress handler, or null if this handler is the root.
        /// <remarks>This is the case, when a parent model load requests to open a linked model.</remarks>
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        public LoadDocumentProgressHandler Parent { get; private set; }

        /// <summary>
        /// Returns this handler's child open progress handler, or null if this handler has no open children.
        /// </summary>
        /// <value>
        /// The open child.
        /// </value>
        public LoadDocumentProgressHandler OpenChild { get; private set; }

        /// <summary>
        /// Returns this handler's deepest child open progress handler, or this is there is no child.
        /// </summary>
        /// <value>
        /// The open leaf.
        /// </value>
        public LoadDocumentProgressHandler OpenLeaf
        {
            // Walks down the OpenChild chain, so a new link is always nested under the most
            // recently opened one, and a link finish always closes the deepest handler.
            get
            {
                LoadDocumentProgressHandler node = this;
                while (node.OpenChild != null)
                {
                    node = node.OpenChild;
                }
                return node;
            }
        }

        /// <summary>
        /// The constructor. It notifies the progress observer when the progress is updated.
        /// </summary>
        /// <param name="app">The application which publishes progress information.</param>
        /// <param name="path">The path to the model.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="reportAction">The report action.</param>
        public LoadDocumentProgressHandler(Autodesk.Revit.ApplicationServices.Application app, string path, LoadDocumentProgressHandler parent,
            Action<double> reportAction) : base(app)
        {
            Path = path;
            Parent = parent;
            OpenChild = null;
            mReportAction = reportAction;
        }

        /// <summary>
        /// Normal progress handler begin method, using an open description.
        /// <seealso cref="ProgressHandler.start"/>
        /// </summary>
        public void startHandling()
        {
            start(String.Format("Load {0}", Path));
        }

        /// <summary>
        /// Normal progress handler finish method.
        /// <seealso cref="ProgressHandler.finish"/>
        /// </summary>
        /// <param name="report">Set to false to suspress log reporting.</param>
        public void finishHandling(bool report = true)
        {
            // A child still open at this point is closed first, so no handler outlives its parent;
            // a journal warning records the case.
            if (OpenChild != null)
            {
                mApp.WriteJournalComment(
                    String.Format("LoadDocumentProgressHandler Warning: dangling progress handler {0} at finishHandling",
                        OpenChild.Path), false);
                OpenChild.finishHandling(report);
            }
            finish(report);
            // Detaching from the parent lets the parent's OpenLeaf return to the parent itself.
            if (Parent != null)
            {
                Parent.OpenChild = null;
            }
        }

        /// <summary>
        /// Add a new open child
        /// </summary>
        /// <param name="path">The path to the new model.</param>
        /// <param name="reportAction">The report action.</param>
        /// <returns></returns>
        public LoadDocumentProgressHandler addChild(string path, Action<double> reportAction)
        {
            // Only one child may be open at a time; a dangling child is closed without reporting
            // before it is replaced.
            if (OpenChild != null)
            {
                mApp.WriteJournalComment(
                    String.Format("LoadDocumentProgressHandler Warning: dangling progress handler {0} at addChild",
                        OpenChild.Path), false);
                OpenChild.finishHandling(false);
            }
            OpenChild = new LoadDocumentProgressHandler(mApp, path, this, reportAction);
            return OpenChild;
        }

        /// <summary>
        /// Normal progress handler progress reporting. Called automatically
        /// by start and finish; only call progress to provide ongoing progress updates.
        /// </summary>
        /// <param name="percent">The percent.</param>
        /// <seealso cref="ProgressHandler.start"/>
        /// <seealso cref="ProgressHandler.finish"/>
        protected override void report(double percent)
        {
            if (mReportAction != null)
            {
                // Call back to the observer to report progress reading.
                mReportAction(percent);
            }
            else
            {
                // No observer or no observing function.
                // Use the base behavior.
                base.report(percent);
            }
        }
    }
}
