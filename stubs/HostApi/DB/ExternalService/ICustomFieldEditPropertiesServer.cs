// Stand-in for the host's API: a server that edits the settings of the schedule fields of one custom field server.
using System;

namespace Autodesk.Revit.DB.ExternalService
{
    public interface ICustomFieldEditPropertiesServer : IExternalServer
    {
        Guid GetCustomFieldServerId();

        ICustomFieldProperties EditProperties(ICustomFieldProperties properties, ScheduleField scheduleField, IntPtr parentWindowHandle);
    }
}
