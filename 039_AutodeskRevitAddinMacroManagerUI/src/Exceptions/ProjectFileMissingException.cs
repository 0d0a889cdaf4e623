/*
 * Internal exception type whose only constructor passes a message to Exception.
 */
using System;

namespace Autodesk.Revit.Addin.MacroManagerUI.Exceptions
{
    internal class ProjectFileMissingException : Exception
    {

        public ProjectFileMissingException(string message) : base(message)
        {
        }
    }
}
