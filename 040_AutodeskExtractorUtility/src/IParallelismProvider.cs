namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Provider to define the pararalism on DM service.
    /// </summary>
    public interface IParallelismProvider
    {
        /// <summary>
        /// Gets the value of parallelism.
        /// In special case, we don't need to invoke any other process, we just answer this property to 1
        /// </summary>
        int Parallelism { get; }

        /// <summary>
        /// A property here, while ITask.IsEnabled is a method.
        /// </summary>
        bool IsEnabled { get; }
    }
}
