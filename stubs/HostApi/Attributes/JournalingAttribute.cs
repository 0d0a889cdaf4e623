// Stand-in for the host's API: the journaling mode an add-in asks for.
using System;

namespace Autodesk.Revit.Attributes
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class JournalingAttribute : Attribute
    {
        public JournalingAttribute(JournalingMode mode) { Mode = mode; }

        public JournalingMode Mode { get; }
    }
}
