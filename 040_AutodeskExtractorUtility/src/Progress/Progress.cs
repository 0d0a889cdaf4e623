namespace Autodesk.ExtractorUtility.Progress
{
    /// <summary>
    /// Sends percentage of completion of a convertion task.
    /// </summary>
    public class Progress
    {
        /// <summary>
        /// The interface to update the progress.
        /// </summary>
        private readonly IProgressReceiver mReceiver;

        /// <summary>
        /// Creates a progress implementation running on the main thread triggering the progress expression.
        /// </summary>
        /// <param name="receiver">The interface to update the progress.</param>
        public Progress(IProgressReceiver receiver)
        {
            // A null receiver is accepted, and Set then does nothing.
            mReceiver = receiver;
        }

        /// <summary>
        /// Sets the current progress according to the expression delegate.
        /// </summary>
        /// <param name="value">The current progress of a convertion task.</param>
        public void Set(double value)
        {
            // Clamps to the range 0 to 1. Example: 1.5 sends 1 and -0.2 sends 0. NaN fails both
            // comparisons and is passed on unchanged.
            if (value < 0)
                value = 0;
            else if (value > 1)
                value = 1;

            // Send message using receiver.
            if (mReceiver != null)
            {
                mReceiver.UpdateProgress(value);
            }
        }
    }
}
