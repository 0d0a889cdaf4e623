using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace PressureLossReport
{
    /// <summary>What the report reads of a system.</summary>
    public static class MEPSystemInfo
    {
        /// <summary>Adds the system's sections, in their order.</summary>
        public static void getSectionsFromSystem(MEPSystem system, List<MEPSection> sections)
        {
            for (int i = 0; i < system.SectionsCount; i++)
            {
                sections.Add(system.GetSectionByIndex(i));
            }
        }
    }
}
