namespace ModelBrowserDB.C4R
{
    /// <summary>
    /// Whether a model's latest version is published with the models it links, or alone.
    /// </summary>
    public enum PublishType
    {
        WithLinks,
        WithoutLinks
    }
}
