using System;
using Autodesk.DesktopConnector.API;

namespace SiteLinker
{
    /// <summary>
    /// A desktop connector failure of the site linker; the server shows its message as a connector error.
    /// </summary>
    public class DesktopConnectorRootException : Exception
    {
        public DesktopConnectorRootException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The installed desktop connector is older than the site linker needs.
    /// </summary>
    public class DesktopConnectorRequiresUpdateException : DesktopConnectorRootException
    {
        public DesktopConnectorRequiresUpdateException() : base("The desktop connector requires an update.")
        {
        }
    }

    /// <summary>
    /// The desktop connector has no Docs drive.
    /// </summary>
    public class DesktopConnectorBIM360DocsNotFoundException : DesktopConnectorRootException
    {
        public DesktopConnectorBIM360DocsNotFoundException() : base("The desktop connector has no Docs drive.")
        {
        }
    }

    /// <summary>
    /// A desktop connector item could not be had; Result says why.
    /// </summary>
    public class DesktopConnectorItemException : DesktopConnectorRootException
    {
        public DesktopConnectorItemException(Result result) : base("Desktop connector item: " + result)
        {
            Result = result;
        }

        public Result Result { get; }
    }
}
