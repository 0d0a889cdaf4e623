/*
 * Works out the service environment and API base URLs from whether Authenticator reports use of
 * the staging server. Every property is recomputed on each read from Environment through Host, so
 * a change in that setting shows up on the next call. Model Derivative paths also change with
 * region.
 */
using System;

using LightboxCore;

namespace Autodesk.CoordinationModelDB.ForgeUtils
{
    public static class ForgeAddresses
    {
        /// <summary>
        /// Only Staging or Production comes out of this getter.
        /// </summary>
        public static ServiceEnvironment Environment
        {
            get
            {
                if (Authenticator.Instance.IsUsingStagingServer())
                {
                    return ServiceEnvironment.Staging;
                }
                return ServiceEnvironment.Production;
            }
        }

        /// <summary>
        /// Any environment not named in the switch, Production included, falls through to the
        /// default host.
        /// </summary>
        public static String Host
        {
            get
            {
                switch (ForgeAddresses.Environment)
                {
                    case ServiceEnvironment.Staging:
                        return "developer-stg.api.autodesk.com";
                    case ServiceEnvironment.Development:
                        return "developer-stg.api.autodesk.com";
                    case ServiceEnvironment.DevelopmentLocal:
                        return "developer-dev.api.autodesk.com";
                    default:
                        return "developer.api.autodesk.com";
                }
            }
        }

        /// <summary>
        /// The trailing slash lets callers append relative paths directly.
        /// </summary>
        public static String BasePath
        {
            get { return "https://" + Host + "/"; }
        }

        /// <summary>
        /// Region is compared case-insensitively, so "emea" gives the eu path and "Apac" the apac
        /// path. Any other value, including null or the default "US", gives the path with no region
        /// segment.
        /// </summary>
        public static Uri GetModelDerivativeBasePath(string region = "US")
        {
            if (string.Compare(region, "EMEA", true) == 0)
            {
                return new Uri("https://" + Host + "/modelderivative/v2/regions/eu/designdata/");
            }
            else if (string.Compare(region, "APAC", true) == 0)
            {
                return new Uri("https://" + Host + "/modelderivative/v2/regions/apac/designdata/");
            }
            else
            {
                return new Uri("https://" + Host + "/modelderivative/v2/designdata/");
            }
        }

        /// <summary>
        /// Gives the same Uri as GetModelDerivativeBasePath with its default region.
        /// </summary>
        public static Uri ModelDerivativeBasePath
        {
            get { return new Uri("https://" + Host + "/modelderivative/v2/designdata/"); }
        }

        public static Uri FDXBasePath
        {
            get { return new Uri("https://" + Host + "/exchange/v1/"); }
        }

    }

}
