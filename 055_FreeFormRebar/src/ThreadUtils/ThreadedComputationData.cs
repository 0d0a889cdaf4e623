namespace FreeFormRebar.ThreadUtils
{
    /// <summary>
    /// Data a ThreadedBehavior computes on; each behavior casts it to its own data class.
    /// </summary>
    public abstract class ThreadedComputationData
    {
    }
}
