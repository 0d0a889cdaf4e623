namespace Autodesk.Revit.CloudConfiguration
{
    using System;

    /// <summary>
    /// Provides AWS S3 environment properties used to access CloudConfiguration
    /// files uploaded to AWS S3
    /// </summary>
    internal static class AwsEnvironment
    {
        public static string CloudFrontScheme { get { return "https"; } }
        public static string CloudFrontHost { get { return "cloudconfig.example"; } }
        /// <summary>
        /// A port of -1 tells UriBuilder to leave the port out, so the scheme's default port is
        /// used.
        /// </summary>
        public static int CloudFrontPort { get { return -1; } }
        public static string CloudFrontPrefix { get { return "155b01e6d2"; } }

        public static Uri CloudFrontUri
        {
            get
            {
                // The prefix becomes the first path segment, giving the path
                // "<prefix>/config.json" under the host.
                var builder = new UriBuilder(CloudFrontScheme, CloudFrontHost,
                  CloudFrontPort, CloudFrontPrefix + "/config.json");
                return builder.Uri;
            }
        }
    }
}
