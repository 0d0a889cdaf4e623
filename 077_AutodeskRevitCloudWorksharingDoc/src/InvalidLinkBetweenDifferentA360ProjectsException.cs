/*
 * Exception holding host project, host model and linked model names; no message is passed to the
 * base, so the default exception message applies.
 */
using System;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    public class InvalidLinkBetweenDifferentA360ProjectsException : Exception
    {
        private string _hostModel;
        private string _hostProject;
        private string _linkedModel;
        public InvalidLinkBetweenDifferentA360ProjectsException(string hostProject, string hostModel, string linkedModel)
        {
            _hostProject = hostProject;
            _hostModel = hostModel;
            _linkedModel = linkedModel;
        }

        /// <summary>
        /// Read-only views of the constructor arguments, unchecked and possibly null.
        /// </summary>
        public string HostModel => _hostModel;
        public string HostProject => _hostProject;
        public string LinkedModel => _linkedModel;
    }
}
