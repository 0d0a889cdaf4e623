namespace ModelBrowser.WorksharingUI
{
    /// <summary>
    /// The name and data keys of a cloud project's external service, as the document management service keeps them.
    /// </summary>
    public static class Constants
    {
        public const string ForgeDm = "ForgeDm";
        public const string ExternalServicesHubId = "hubId";
        public const string ExternalServicesRegion = "region";
        public const string ExternalServicesFolderId = "folderId";
    }
}
