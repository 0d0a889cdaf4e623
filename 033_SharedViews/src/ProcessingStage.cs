namespace SharedViews
{
    /// <summary>The stages of making a shared view, in the order the pipeline runs them.</summary>
    public enum ProcessingStage
    {
        CopyToTempFolder,
        ExtractData,
        Upload
    }
}
