namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Handle status request message from DM
    /// </summary>
    /// <param name="sender">Sender is normally convertor instance.</param>
    /// <param name="request">The StatusRequestMsg request message from STG DM.</param>
    public delegate void StatusRequestEvent(Convertor sender, StatusRequestMsg request);

    /// <summary>
    /// Handle submit job message from DM
    /// </summary>
    /// <param name="sender">Sender is normally convertor instance.</param>
    /// <param name="job">The SubmitJobMsg message from the STG DM</param>
    public delegate void SubmitJobEvent(Convertor sender, SubmitJobMsg job);
}
