namespace SharedViews
{
    /// <summary>How the panel shows its create button.</summary>
    public enum CreateButtonState
    {
        Show,
        Hide,
        Disabled
    }
}
