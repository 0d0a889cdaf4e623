/*
 * Checks whether a path names a resource compiled into the assembly's "<assembly name>.g" resource
 * set, by normalizing the path and scanning that set's keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace PnIDModeler
{
    public class UriUtl
    {
        public static bool ResourceExists( string resourcePath )
        {
            // Removes every "../" here and lowercases the path when comparing, so
            // "../Images/Icon.png" is looked up as "images/icon.png".
            resourcePath = resourcePath.Replace( "../", "" );

            Assembly currentAssembly = Assembly.GetExecutingAssembly();

            return ResourceExists( currentAssembly, resourcePath );
        }

        public static bool ResourceExists( Assembly assembly, string resourcePath )
        {
            var availableResources = GetResourcePaths( assembly );
            return availableResources.Contains( resourcePath.ToLowerInvariant() );
        }

        /// <summary>
        /// Runs lazily as an iterator: the ResourceManager is created on first enumeration, and the
        /// finally block releases it when enumeration ends or is disposed early, as Contains does
        /// after a match.
        /// </summary>
        public static IEnumerable<Object> GetResourcePaths( Assembly assembly )
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            var resName = assembly.GetName().Name + ".g";
            var rm = new ResourceManager( resName, assembly );

            try
            {
                // Because tryParents is true, a missing culture-specific set falls back to its
                // parent cultures.
                var resSet = rm.GetResourceSet( culture, true, true );

                foreach ( System.Collections.DictionaryEntry resource in resSet )
                {
                    yield return resource.Key;
                }
            }
            finally
            {
                rm.ReleaseAllResources();
            }
        }
    }
}
