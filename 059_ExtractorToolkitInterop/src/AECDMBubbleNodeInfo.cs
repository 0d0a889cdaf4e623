namespace ExtractorToolkitInterop
{
    /// <summary>
    /// Geometry node information for a bubble node
    /// </summary>
    public class AECDMBubbleNodeInfo : GeometryNodeInformation
    {
        /// <summary>
        /// Uses the base defaults: empty names and id -1.
        /// </summary>
        public AECDMBubbleNodeInfo() { }
    }
}
