using System;
using Autodesk.Revit.UI;

namespace UserInterfaceUtility.Framework.APIHandlers
{
    /// <summary>
    /// One piece of work that must run in the host's API context; an ExternalEventHandler runs it.
    /// </summary>
    public interface IExternalEventWorker
    {
        void Execute(UIApplication app);

        String GetName();
    }
}
