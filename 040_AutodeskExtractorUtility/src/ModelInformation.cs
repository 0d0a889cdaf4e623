namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Model size information returned to DM
    /// </summary>
    public class ModelInformation
    {
        /// <summary>
        /// Model name
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// Model Size in megabytes
        /// </summary>
        public double ModelSize { get; set; }
    }
}
