// Stand-in for the identity SDK's wrapper: no sign-in library runs here. The environment the identity manager signs in to is
// the setting IDSDK_ENVIRONMENT of this machine (1: the federal environment; else the commercial one, 0). The SDK must be
// initialized to answer; each call returns 0 on success.
using System;

namespace EnvironmentSwitcherCLR
{
    public static class IdSdkCSharp
    {
        private static bool s_initialized;

        public static int IdSdkInit()
        {
            s_initialized = true;
            return 0;
        }

        public static int IdSdkGetEnvironment()
        {
            if (!s_initialized)
            {
                throw new InvalidOperationException("The identity SDK is not initialized.");
            }
            return Environment.GetEnvironmentVariable("IDSDK_ENVIRONMENT") == "1" ? 1 : 0;
        }

        public static int IdSdkDeInit()
        {
            s_initialized = false;
            return 0;
        }
    }
}
