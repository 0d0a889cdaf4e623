/*
 * Strategy contract: Execute reads its inputs from, and writes its results into, the data object
 * passed to it.
 */
namespace FreeFormRebar.ThreadUtils
{
    public interface ThreadedBehavior
    {
        void Execute(ref ThreadedComputationData data);
    }
}
