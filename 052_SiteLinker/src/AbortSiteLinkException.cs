using System;

namespace SiteLinker
{
    /// <summary>
    /// Ends a link or reload that the user cancelled or that the file can't give; the server returns false without a further dialog.
    /// </summary>
    public class AbortSiteLinkException : Exception
    {
        public AbortSiteLinkException(string message) : base(message)
        {
        }
    }
}
