/*
 * Sends waypoint records to the Revit application through the ADP desktop SDK. One lazily created
 * instance holds the Revit Application object, which must be supplied through setApplication
 * before collectADPData is called. Callers build a dictionary keyed by the attribute-name
 * constants and pass it in. collectADPData wraps those pairs in a model-scoped waypoint component
 * and sends it only when the host returns an add-in id. getPartCategory turns a part row type into
 * a category label.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.ADPDesktopSDK.Facets;
using Autodesk.ADPDesktopSDK;
using PnIDModeler.ViewModels;

namespace PnIDModeler.Models
{
    public class PnIDWaypoint
    {
        /// <summary>
        /// Component name given to every waypoint that collectADPData builds.
        /// </summary>
        public static string pnIDWaypoint = "Rvt.PnidModeling";
        /// <summary>
        /// Attribute keys for the dictionary passed to collectADPData, which hands each key
        /// unchanged to SetComponentAttribute.
        /// </summary>
        public static string att_pnidProjectName = "Rvt.Attr.PnidProjectName";
        public static string att_revitProjectName = "Rvt.Attr.RevitProjectName";
        public static string att_pnidDrawingCount = "Rvt.Attr.DrawingCount";
        public static string att_pnidLineGroupCount = "Rvt.Attr.LineGroupCount";
        public static string att_pipeAccessoryCount = "Rvt.Attr.PipeAccessoryCount";
        public static string att_mechanicalEquipmentgCount = "Rvt.Attr.MechanicalEquipmentCount";
        public static string att_reducerCount = "Rvt.Attr.ReducerCount";

        public static string att_placePartCommand = "Rvt.Attr.PlacePartCommand";
        public static string att_mapToExistingCommand = "Rvt.Attr.MapToExistingCommand";
        public static string att_clearMappingCommand = "Rvt.Attr.ClearMappingCommand";
        public static string att_ignorePartCommand = "Rvt.Attr.IgnorePartCommand";

        /// <summary>
        /// Keys here come in start/end pairs, so one waypoint can carry both ends of a timed step.
        /// </summary>
        public static string att_settingDialogOpenTS = "Rvt.Attr.SettingDialogOpenTimeStamp";
        public static string att_settingDialogCloseTS = "Rvt.Attr.SettingDialogCloseTimeStamp";
        public static string att_downloadPnidDataStartTS = "Rvt.Attr.DownloadPnidDataStartTimeStamp";
        public static string att_downloadPnidDataEndTS = "Rvt.Attr.DownloadPnidDataEndTimeStamp";
        public static string att_downloadDrawingInfoStartTS = "Rvt.Attr.DownloadDrawingInfoStartTimeStamp";
        public static string att_downloadDrawingInfoEndTS = "Rvt.Attr.DownloadDrawingInfoEndTimeStamp";

        public static string att_transferProjectStandard = "Rvt.Attr.TransferProjectStandard";

        public static string att_objectMappingSetting = "Rvt.Attr.ObjectMappingSetting";
        public static string att_downloadPnidError = "Rvt.Attr.DownloadPnidError";
        public static string att_lmvError = "Rvt.Attr.LMVError";

        public static string att_drawingProgressStartTS = "Rvt.Attr.DrawingProgressStartTimeStamp";
        public static string att_drawingProgressEndTS = "Rvt.Attr.DrawingProgressEndTimeStamp";
        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        static PnIDWaypoint instance = null;
        /// <summary>
        /// Private so that the Instance property is the only way to obtain an object.
        /// </summary>
        private PnIDWaypoint()
        {
        }

        private Autodesk.Revit.ApplicationServices.Application application;

        /// <summary>
        /// Must be called before collectADPData. The stored application is kept until this is
        /// called again.
        /// </summary>
        public void setApplication(Autodesk.Revit.ApplicationServices.Application application)
        {
            this.application = application;
        }

        /// <summary>
        /// The first read creates the object, and every later read returns that same object.
        /// </summary>
        public static PnIDWaypoint Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PnIDWaypoint();
                }
                return instance;
            }
        }

        public void collectADPData(Dictionary<string, string> attributes)
        {
            // Without an application there is nothing to send through, so the call fails with an
            // exception instead of skipping silently.
            if (application == null)
            {
                throw new Exception("An application is undetermined. Setup application via 'setApplication' method.");
            }

            // Builds the core with a null argument, marks it as a model-scoped waypoint, and sends
            // the component facet obtained from it along with it.
            Autodesk.ADPDesktopSDK.Facets.Core core = new Autodesk.ADPDesktopSDK.Facets.Core(null);
            core.Scope = Autodesk.ADPDesktopSDK.Facets.Core.ScopeEnum.Model;
            core.Type = Autodesk.ADPDesktopSDK.Facets.Core.TypeEnum.Waypoint;
            Autodesk.ADPDesktopSDK.Facets.Component component = core.Facet<Autodesk.ADPDesktopSDK.Facets.Component>();
            component.ComponentName = pnIDWaypoint;
            component.ComponentType = "waypoint";

            // Copies each key/value pair onto the component. An empty dictionary still produces a
            // waypoint with no attributes.
            foreach (var attribute in attributes)
            {
                component.SetComponentAttribute(attribute.Key, attribute.Value);
            }

            // When the host returns no add-in id, nothing is sent and no error is raised.
            AddInId addinId = ClientApp.HostApp.getAddinIdForUPI();
            if (addinId != null)
            {
                application.SendAdpData(addinId, core);
            }
        }

        /// <summary>
        /// Matches exact enum values only. For example, InlineAssets (0x2) gives "PipeAccessory",
        /// while Unknown or a combined value such as 0x3 falls through to "Unknown".
        /// </summary>
        public string getPartCategory(PartInfoViewModel partInfo)
        {
            switch (partInfo.RowType)
            {
                case PartRowType.PipeLines:
                    return "PipeLines";
                case PartRowType.InlineAssets:
                    return "PipeAccessory";
                case PartRowType.MechanicalEquipment:
                    return "MechanicalEquipment";
                case PartRowType.Reducer:
                    return "Reducer";
                default:
                    return "Unknown";
            }
        }

    }
}
