using System;
using System.IO;
using System.Reflection;

namespace UnifiedParameters.Helpers
{
    public static class Utility
    {
        /// <summary>
        /// True when the user is signed in, asking for a sign-in first when the session is missing
        /// or expired; false when the user does not sign in.
        /// </summary>
        public static bool loginIfNeeded()
        {
            return UserInterfaceUtility.Framework.Auth.AuthWorkflows.HandleSSOForCloudWorkflow();
        }

        /// <summary>
        /// The folder of the running assembly, with percent-encoded characters turned back into a
        /// file system path.
        /// </summary>
        public static string GetAssemblyFolder()
        {
            var path = Uri.UnescapeDataString(new UriBuilder(Assembly.GetExecutingAssembly().Location).Path);
            return Path.GetDirectoryName(path);
        }
    }
}
