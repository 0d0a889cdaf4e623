/*
 * Lets Revit's custom-field edit-properties service open a WPF dialog for schedule fields whose
 * properties are BendingDetailCustomFieldProperties. The identity methods return fixed GUIDs and
 * resource strings, and GetCustomFieldServerId links this editor to the custom field server with
 * that id. EditProperties returns null for any other property type. Otherwise it shows the dialog
 * modally on the schedule's document and returns whatever the dialog reports as the edited
 * properties.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using BendingDetailsUI.Dialog;
using System;

namespace BendingDetailsUI
{
#pragma warning disable CS1591, CS1573, CS0419, CS8618, CS0168, CS0219, CA2248
    class BendingDetailsScheduleEditPropertiesServer : ICustomFieldEditPropertiesServer
    {
        public Guid GetServerId()
        {
            return new Guid("BA82EFA8-535B-4E6F-B1C5-F3030AB5A8BF");
        }

        ExternalServiceId IExternalServer.GetServiceId()
        {
            return ExternalServices.BuiltInExternalServices.CustomFieldEditPropertiesService;

        }

        public string GetDescription()
        {
            return Properties.Resources.string_server_bbd_schedule_description;
        }

        public string GetName()
        {
            return Properties.Resources.string_server_bbd_schedule_name;
        }

        public string GetVendorId()
        {
            return "JALRANIX";
        }

        public Guid GetCustomFieldServerId()
        {
            return new Guid("2E2052D7-FD50-410F-B931-DC249F698BCF");

        }

        public ICustomFieldProperties EditProperties(ICustomFieldProperties properties, ScheduleField scheduleField, IntPtr parentWindowHandle)
        {

            // The `is` check also rejects null, so the dialog never receives a null or foreign
            // properties object.
            if (!(properties is BendingDetailCustomFieldProperties))
            {
                return null;
            }

            var dlg = new BendDetailsWPF(properties as BendingDetailCustomFieldProperties, scheduleField.Schedule.Document);

            // ShowDialog blocks until the dialog closes, so the edited properties are read only
            // after the user has finished.
            dlg.ShowDialog();

            return dlg.getEditedProperties();

        }

    }
}
