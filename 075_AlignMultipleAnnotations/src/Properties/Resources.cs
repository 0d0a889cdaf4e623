namespace AlignMultipleAnnotations.Properties
{
    /// <summary>The part's strings: the names of its transactions.</summary>
    internal static class Resources
    {
        internal static string String_AlignMultipleAnnotations => "Align Multiple Annotations";
        internal static string String_DistributeMultipleAnnotations => "Distribute Multiple Annotations";
    }
}
