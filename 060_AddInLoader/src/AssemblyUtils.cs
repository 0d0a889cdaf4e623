/*
 * Decides whether a loaded assembly counts as a Revit core assembly: it must have been loaded from
 * the same directory as the executing loader assembly and carry a RevitCoreAssemblyAttribute, and
 * any exception yields false.
 */
using System.IO;
using System.Reflection;

namespace AddInLoader
{
    internal static class AssemblyUtils
    {
        internal static bool IsRevitCoreAssembly(this Assembly assembly)
        {
            try
            {
                if (assembly.CustomAttributes == null)
                {
                    return false;
                }
                string executingAssemblyFullName = Assembly.GetExecutingAssembly().Location;
                string? executingAssemblyDirectory = Path.GetDirectoryName(executingAssemblyFullName);
                string? loadedAssemblyDirectory = Path.GetDirectoryName(assembly.Location);
                // Directories are compared ignoring case, so an assembly loaded from any other
                // folder is rejected even if it carries the attribute.
                if(!string.Equals(executingAssemblyDirectory, loadedAssemblyDirectory, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                // The attribute is matched by type full name rather than by type identity.
                return assembly.CustomAttributes.Any(attribute => string.Equals(attribute.AttributeType.FullName, typeof(Autodesk.Revit.CoreAssembly.RevitCoreAssemblyAttribute).FullName, StringComparison.OrdinalIgnoreCase));
            }
            catch
            {
                return false;
            }
        }
    }
}
