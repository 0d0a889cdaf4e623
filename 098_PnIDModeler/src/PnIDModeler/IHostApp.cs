using Autodesk.Revit.DB;
using PnIDModeler.ViewModels;
using System.Collections.Generic;
using System;
using System.Windows.Media.Imaging;

namespace PnIDModeler
{
    // Interface through which R24 presentation layer can access host application functionalities
    // This interface helps in keeping UI in R24 independent of underlying host application (Revit or AutoCAD)
    //
    public interface IHostApp
    {
        bool IsAppClosing();

        /// <summary>
        /// Index defaults to 0, so callers that leave it out act on index 0.
        /// </summary>
        void PlacePart(PartInfoViewModel partInfo, int Index = 0);
        void MapPart(PartInfoViewModel partInfo);

        void ClearMap(PartInfoViewModel partInfo);

        void IgnorePart(PartInfoViewModel partInfo, Boolean bIgnore);

        PartStatus GetPartStatus(PartInfoViewModel partInfo);

        bool IsPartConnected(PartInfoViewModel partInfo);

        List<PnIdRevitPropertyMapping> GetPartMatchStatus(PartInfoViewModel partInfo);

        /// <summary>
        /// Returns true when additional parts exist. As an out parameter, additionalPartNames is
        /// assigned on every return, including false.
        /// </summary>
        Boolean DoesPipePartContainAdditionalParts(PartInfoViewModel partInfo, int Index, out List<string> additionalPartNames);
        void ShowAdditionalPartsOfPipePart(PartInfoViewModel partInfo, int Index);

        void ShowEndsOfDisconnectedPart(PartInfoViewModel partInfo, int Index);

        /// <summary>
        /// May return null. PnIDWaypoint.collectADPData then skips sending telemetry and does not
        /// fail.
        /// </summary>
        AddInId getAddinIdForUPI();

        // MessageBox in UI project do not work currently, so a way to communicate message to show need to be provided
        void ReportError(string mainInstruction, string mainContent = "");
        void UpdateInstanceMappingStorage(int docHash);
        int getCurrentRevitDocHashCode();

        string GetAssociatedPnIdProjectRegion();
        string GetAssociatedPnIdProjectId();
        Boolean SwitchPnIDProject(string projectId, string projectName);
        void invokeOpenProjectDialog(Boolean bOpenAssociatedProject);

        string GetAssociatedProjectName();
        object GetAssociatedProjectImage();

        void ResetEntitlement();
        Boolean HasEntitlement();
        Boolean IsDockableWindowVisible();

        void LaunchHelp(string productName, Guid helpPageGuid);
        void LaunchRevitHelp(string contextId);
        void PnidJournalComment(string callersName, string message);
    }
}
