using System;

namespace Autodesk.Revit.CoreAssembly
{
    /// <summary>
    /// Marker attribute identifying an assembly as part of the Revit core product.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
    public sealed class RevitCoreAssemblyAttribute : Attribute
    {
        /// <summary>
        /// Takes no arguments and stores no data; only the attribute's presence on the assembly
        /// matters.
        /// </summary>
        public RevitCoreAssemblyAttribute()
        {
        }
    }
}
