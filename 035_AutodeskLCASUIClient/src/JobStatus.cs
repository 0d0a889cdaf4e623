/*
 * Lists job states with fixed codes from 1 to 5, so no named state equals zero.
 */
namespace Autodesk.LCASUIClient
{
    public enum JobStatus
    {
        COMPLETED = 1,
        PROCESSING = 2,
        FAILED = 3,
        CANCELED = 4,
        QUEUED = 5
    }
}
