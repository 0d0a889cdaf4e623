/*
 * Composes the checksum response header name from the S3 user-metadata prefix "x-amz-meta-" and a
 * fixed suffix.
 */
namespace Autodesk.Revit.Config.Client
{
    internal static class AwsEnvironment
    {
        public static string ChecksumHeader => $"x-amz-meta-{ChecksumSuffix}";

        public static string ChecksumSuffix => "ads-sha512";
    }
}
