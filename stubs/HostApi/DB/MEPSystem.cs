// Stand-in for the host's API: a duct or pipe system. The host's flow analysis can't be had: the system's sections are its
// parameter "Sections" (the element ids of each section, "11 12; 13 14 15", numbered from 1) and its critical path the
// parameter "CriticalPath" (section numbers, "1 2").
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.DB
{
    public class MEPSystem : Element
    {
        public MEPSystem(Document document) : base(document)
        {
        }

        private string[] Sections => (LookupParameter("Sections")?.AsString() ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        public int SectionsCount => Sections.Length;

        public MEPSection GetSectionByIndex(int index) => index < 0 || index >= SectionsCount
            ? throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException("The system has no section of that index.")
            : new MEPSection(this, index + 1, Sections[index].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(id => new ElementId(long.Parse(id))).ToList());

        public IList<int> GetCriticalPathSectionNumbers() =>
            (LookupParameter("CriticalPath")?.AsString() ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
    }
}
