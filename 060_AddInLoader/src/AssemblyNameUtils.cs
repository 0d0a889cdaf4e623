/*
 * Extension methods on AssemblyName that compare assembly identities and probe a folder for a file
 * named after an assembly. FindMatchingAssemblyInFolder builds the expected path, reads that
 * file's identity from disk and returns the path only when Matches accepts it. Matches checks the
 * simple name, then the version through IsSameVersion, then the culture name and culture info, and
 * returns false at the first difference. Failures inside either method end as null or false, and
 * the folder search also reports the error through AddInLoadContext.Logger.
 */
using System.IO;
using System.Reflection;

namespace AddInLoader
{
    internal static class AssemblyNameUtils
    {
        /// <summary>
        /// This method search a folder for an assembly that may match the current assembly
        /// Having data on assembly name, version and culture, this method can find out whether an assembly matching that information is within the folder.
        /// </summary>
        internal static string? FindMatchingAssemblyInFolder(this AssemblyName thisAssembly, string folder)
        {
            try
            {
                // Only a file named exactly after the simple name with a .dll extension is probed,
                // so other files in the folder are never considered.
                string expectedAssemblyPath = Path.Combine(folder, string.Format(thisAssembly.Name + ".dll"));
                if (!Path.Exists(expectedAssemblyPath))
                {
                    return null;
                }

                // A file that is not a managed assembly makes this throw, which ends in the catch
                // and returns null.
                AssemblyName? foundAssemblyName = AssemblyName.GetAssemblyName(expectedAssemblyPath);
                // Versions are compared here by default, so a same-named file with another version
                // is rejected.
                if (!thisAssembly.Matches(foundAssemblyName))
                {
                    return null;
                }
                return expectedAssemblyPath;
            }
            catch (Exception ex)
            {
                AddInLoadContext.Logger?.ReportError("Failed to search assembly in a folder " + ex.Message);
                return null;
            }
        }

        internal static bool Matches(this AssemblyName thisAssembly, AssemblyName otherAssembly, bool compareVersions = true)
        {
            try
            {
                if (thisAssembly == null || otherAssembly == null)
                {
                    return false;
                }
                // An empty requested name matches only an empty name; otherwise names are
                // lowercased before comparing, so "Foo" matches "foo".
                if (string.IsNullOrEmpty(thisAssembly.Name) && !string.IsNullOrEmpty(otherAssembly.Name) || !string.IsNullOrEmpty(thisAssembly.Name) && !thisAssembly.Name!.ToLower().Equals(otherAssembly.Name?.ToLower()))
                {
                    return false;
                }
                // A requested name without a version skips this check and accepts any version.
                if (compareVersions && thisAssembly.Version != null && !thisAssembly.IsSameVersion(otherAssembly))
                {
                    return false;
                }
                // A null culture name matches only null; otherwise the comparison is exact and
                // case-sensitive.
                if (thisAssembly.CultureName == null && otherAssembly.CultureName != null || thisAssembly.CultureName != null && !thisAssembly.CultureName.Equals(otherAssembly.CultureName))
                {
                    return false;
                }
                if (thisAssembly.CultureInfo == null && otherAssembly.CultureInfo != null || thisAssembly.CultureInfo != null && !thisAssembly.CultureInfo.Equals(otherAssembly.CultureInfo))
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        internal static bool IsSameVersion(this AssemblyName thisAssembly, AssemblyName otherAssembly)
        {
            if (otherAssembly == null || thisAssembly == null)
            {
                return false;
            }
            if (thisAssembly.Version == null && otherAssembly.Version == null)
            {
                return true;
            }
            return thisAssembly.Version != null && otherAssembly.Version != null && thisAssembly.Version.Equals(otherAssembly.Version);
        }
    }
}
