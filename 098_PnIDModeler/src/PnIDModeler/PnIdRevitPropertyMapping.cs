namespace PnIDModeler
{
    /// <summary>
    /// One mapped property of a placed part, as the host compares it: the diagram's property and
    /// value beside the value of the model parameter it maps to.
    /// </summary>
    public class PnIdRevitPropertyMapping
    {
        public string PnIDPropertyName { get; set; }
        public string PnIDPropertyValue { get; set; }

        /// <summary>
        /// The value that the mapped model parameter holds.
        /// </summary>
        public string RevitBuiltInParamActualValue { get; set; }

        /// <summary>
        /// Whether the model's value differs from the diagram's, after translation.
        /// </summary>
        public bool PropertyMismatch { get; set; }
    }
}
