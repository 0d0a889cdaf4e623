/*
 * Turns a site insert request into topography link elements in a Revit document. SiteInsertOptions
 * copies the request fields. SiteImportFile.CreateLinkDocument then takes one of three paths:
 * reload an existing link type, place a new link of an existing type, or load the file, convert
 * its surfaces, create a TopographyLinkType and a TopographyLink, and save geolocation to the
 * type. Along the way, task dialogs let the user cancel, and each cancel throws
 * AbortSiteLinkException. A Revit InvalidOperationException from creation or reload is reported
 * and then turned into the same exception. Results such as the load result and the new link id are
 * written back onto the request object.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;

namespace SiteLinker
{
    #region Site Insert Server App

    /// <summary>
    /// Holds the request fields that the import reads, plus the request itself in RawData, so later
    /// steps can read more flags and write results back to it.
    /// </summary>
    class SiteInsertOptions
    {
        public static SiteInsertOptions CreateFrom(SiteInsertServiceData data)
        {
            SiteInsertOptions options = new SiteInsertOptions();
            options.OriginalDocument = data.Document;
            options.FilePath = data.FilePath;
            options.Placement = data.Placement;
            options.ExistingTopographyLinkSymbolId = data.LinkTypeId;
            options.RawData = data;
            return options;
        }
        public Document OriginalDocument { get; set; }
        public String FilePath { get; set; }
        public ImportPlacement Placement { get; set; }
        public SiteInsertServiceData RawData { get; set; }

        /// <summary>
        /// InvalidElementId here means no link type exists yet, so CreateLinkDocument loads the
        /// file and builds a new type.
        /// </summary>
        public ElementId ExistingTopographyLinkSymbolId { get; set; }
    }
    /// <summary>
    /// Runs one import for the options given to its constructor; its methods share only m_options.
    /// </summary>
    class SiteImportFile
    {
        SiteInsertOptions m_options;
        public SiteImportFile(SiteInsertOptions options)
        {
            m_options = options;
        }

        /// <summary>
        /// Sets the ADP session id before any branch runs. DoReload is tested first, so a reload
        /// request with a valid type id reloads that type rather than placing a new instance of it.
        /// </summary>
        public void CreateLinkDocument()
        {
            ADP.ADPWorker.SetSessionId(m_options.RawData.SessionId);
            var doc = m_options.OriginalDocument;
            var id = m_options.ExistingTopographyLinkSymbolId;

            if (m_options.RawData.DoReload)
                ReloadFrom(doc, id);
            else if (id != ElementId.InvalidElementId)
                CreateTopographyLinkWithType(doc, id);
            else
                CreateSiteElements(LoadSiteFile(), doc);
        }

        private SiteFile LoadSiteFile()
        {
            SiteFile siteFile;
            // Picks the reader by a case-insensitive test of the path's ending. A path ending in
            // xml uses LandXMLFile, zip uses LMVZipFile, and any other ending uses LMVDwgFile,
            // which also receives the ExportLinkAsLocalZip flag.
            if (m_options.FilePath.EndsWith("xml", true, null))
                siteFile = new LandXMLFile(m_options.FilePath);
            else if (m_options.FilePath.EndsWith("zip", true, null))
                siteFile = new LMVZipFile(m_options.FilePath);
            else
                siteFile = new LMVDwgFile(m_options.FilePath, m_options.RawData.ExportLinkAsLocalZip);

            // The load time is written to the journal in seconds with six decimals inside finally,
            // so a failed load is timed too, while its exception still propagates.
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                siteFile.Load();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                double duration = sw.ElapsedMilliseconds;
                ErrorHandlingUtils.GetInstance().WriteToJournal((duration / 1000d).ToString("0.000000") + "   1:<<;PERF;SL;LoadData");
            }

            // With invalid units, the user is asked only for a new link or a reload-from; a plain
            // reload skips the dialog. If loading goes on, the file's units are then set to the
            // document's length display unit.
            if (!siteFile.HasValidUnits)
            {
                if (!m_options.RawData.DoReload || m_options.RawData.DoReloadFrom)
                {
                    var dlg = new TaskDialog(SiteLinkerResources.LinkTopography);
                    dlg.TitleAutoPrefix = false;
                    dlg.MainInstruction = SiteLinkerResources.InvalidUnit;
                    dlg.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, SiteLinkerResources.InvalidUnitKeepLinking, SiteLinkerResources.InvalidUnitKeepLinking2);
                    dlg.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, SiteLinkerResources.InvalidUnitCancelLinking, SiteLinkerResources.InvalidUnitCancelLinking2);
                    // Only CommandLink1 (keep linking) continues; choosing the other link or
                    // closing the dialog aborts.
                    if (TaskDialogResult.CommandLink1 != dlg.Show())
                        throw new AbortSiteLinkException("User cancel import due to unit.");
                }

                // use Revit document as default unit
                siteFile.Units.setUnitTypeId(m_options.OriginalDocument.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId(), 1);
            }

            // A failed bounding box check asks OK or Cancel, and Cancel aborts the import.
            if (!siteFile.CheckBoundingBox())
            {
                if (!ErrorHandlingUtils.GetInstance().ShowOkCancelTaskDialog(SiteLinkerResources.InvalidXML20MilesInstruction, null))
                    throw new AbortSiteLinkException("User cancel import due to exceed 20 miles.");
            }

            return siteFile;
        }

        /// <summary>
        /// Builds a new link type from the loaded file, attaches the surface data, and records the
        /// file size and load result. It then places a link instance of that type and finally saves
        /// the file's coordinate system and reference point. A cancel during the surface checks in
        /// CreateTopographyLinkWithType stops the method before UpdateGeoLocation runs.
        /// </summary>
        private TopographyLink CreateSiteElements(SiteFile siteFile, Document doc)
        {
            var surfDataList = GenToposurfaceData(siteFile);

            ADP.ADPWorker.Timer timer1 = new ADP.ADPWorker.Timer();
            LinkLoadResult llr;
            var linkType = TopographyLinkType.Create(doc, siteFile.FullPath, out llr);
            linkType.SetSurfacesData(surfDataList);
            linkType.UpdateToposurfaceDataIfNecessary(false);
            timer1.Report(ADP.ADPWorker.Key.INFO_CLK_CREATE_LINKTYPE);

            linkType.UpdateFileSize(siteFile.Size);
            m_options.RawData.SetLinkLoadResult(llr);

            ADP.ADPWorker.Timer timer2 = new ADP.ADPWorker.Timer();
            // When the file has points-only surfaces, the new link gets a posted points-only
            // warning.
            var link = CreateTopographyLinkWithType(doc, linkType.Id, siteFile.HasPointsOnlySurfaces);
            timer2.Report(ADP.ADPWorker.Key.INFO_CLK_CREATE_LINK);

            UpdateGeoLocation(siteFile, doc, linkType);
            return link;
        }

        /// <summary>
        /// Returns true only when the user presses OK; Cancel or closing the dialog returns false.
        /// </summary>
        public bool ShowExceedMaxTrianglesLimitTaskDlg()
        {
            var dlg = new TaskDialog(SiteLinkerResources.LinkTopographyAccuracy);
            dlg.Id = "TaskDialog_LinkTopo_Accuracy_Exceed_MaxTriangles";
            dlg.TitleAutoPrefix = false;
            dlg.MainInstruction = SiteLinkerResources.TooManyTrianglesToUseLinkTopoAccuracyInstruction;
            dlg.MainContent = SiteLinkerResources.TooManyTrianglesToUseLinkTopoAccuracyContent;
            dlg.CommonButtons = TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.Cancel;
            dlg.DefaultButton = TaskDialogResult.Ok;
            dlg.AllowCancellation = true;
            dlg.FooterText = "<a href=\"#\">" + SiteLinkerResources.LinkTopographyAccuracyTaskDialogHelpText + "</a>";

            if (dlg.Show() != TaskDialogResult.Ok)
                return false;

            return true;
        }

        /// <summary>
        /// Returns true only for CommandLink1 (generate by fixing invalid surfaces); the cancel
        /// link or closing the dialog returns false.
        /// </summary>
        public bool ShowInvalidSurefaceDataToGenerateToposolid()
        {
            var dlg = new TaskDialog(SiteLinkerResources.LinkTopographyAccuracy);
            dlg.Id = "TaskDialog_LinkTopo_Accuracy_Find_Invalid_Surfaces";
            dlg.TitleAutoPrefix = false;
            dlg.MainInstruction = SiteLinkerResources.InvalidSurefaceToGenerateToposolidInstruction;
            dlg.MainContent = SiteLinkerResources.InvalidSurefaceToGenerateToposolidContent;

            dlg.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, SiteLinkerResources.GenerateToposolidByFixInvalidSurface);
            dlg.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, SiteLinkerResources.CancelImportWhenInvalidSurface);
            dlg.AllowCancellation = true;
            dlg.FooterText = "<a href=\"#\">" + SiteLinkerResources.LinkTopographyAccuracyTaskDialogHelpText + "</a>";

            if (dlg.Show() != TaskDialogResult.CommandLink1)
                return false;

            return true;
        }

        /// <summary>
        /// Runs two checks in order, and either may abort: first the facet limit check, which is
        /// skipped when the named debug mode is set, then the invalid surface check. Because
        /// &amp;&amp; short-circuits, a dialog appears only when its check finds a problem.
        /// </summary>
        private void CheckSurfaceSizeAndValidation(TopographyLinkType linkType)
        {
            // 1. Check surface size
            if(!Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("LinkToposolidAccuracy_No_Max_Facets_Limit"))
            {
                if (linkType.AnySurfaceExceedLinkTopoAccuracyFacetsLimit() == true && ShowExceedMaxTrianglesLimitTaskDlg() == false)
                    throw new AbortSiteLinkException("User cancel import due to exceed link topo accuracy points limit.");
            }

            // 2. Check surface validation
            if(linkType.AnyInvalidSurfaceToGenerateToposolid() == true &&  ShowInvalidSurefaceDataToGenerateToposolid() == false)
                    throw new AbortSiteLinkException("User cancel import due to there are some invalid sureface to generate toposolid.");
        }

        /// <summary>
        /// Checks the type's surfaces when needed, creates the link instance with the request's
        /// load option, passes creation warnings on to ErrorHandlingUtils, and stores the new id on
        /// the request. A Revit InvalidOperationException from any of these steps is shown as a
        /// no-valid-surface error and rethrown as AbortSiteLinkException.
        /// </summary>
        private TopographyLink CreateTopographyLinkWithType(Document doc, ElementId linkTypeId, bool containPointsOnlySurfaces= false)
        {
            try
            {
                // The check can only be done for loaded lmv file. The linkType for landXml is not existed.
                if(m_options.RawData.GetLinkLoadOption().LoadType == TopographyLinkLoadType.Load)
                {
                    // The surface checks run only when the load option's type is Load.
                    var linkType = doc.GetElement(linkTypeId) as TopographyLinkType;
                    CheckSurfaceSizeAndValidation(linkType);
                }

                IList<string> warnings = new List<string>();
                var link = TopographyLink.Create(doc, linkTypeId, m_options.RawData.GetLinkLoadOption(), ref warnings);
                ErrorHandlingUtils.GetInstance().AddReadLandXMLWarning(warnings);
                if (containPointsOnlySurfaces)
                {
                    StdPostedWarning pw = new StdPostedWarning(link.Id, ErrorMessage.PointsOnlyFailure);
                    pw.UpdateWarning(doc, true);
                }
                m_options.RawData.LinkId = link.Id;
                return link;
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException e)
            {
                ErrorHandlingUtils.GetInstance().ShowLinkError(ErrorType.NoValidSurface, e.Message);

                throw new AbortSiteLinkException("No valid surface in file."); // cancel link
            }
        }

        /// <summary>
        /// Reloads the existing type, from FilePath when DoReloadFrom is set and with an empty path
        /// otherwise. Nested results are sorted: bad-data entries are gathered by name for one
        /// confirmation dialog, local-unloaded entries are queued as warnings, and others are
        /// ignored. If the user declines the dialog, the reload aborts before its result is stored
        /// on the request.
        /// </summary>
        private void ReloadFrom(Document doc, ElementId linkTypeId)
        {
            try
            {
                var linkType = doc.GetElement(linkTypeId) as TopographyLinkType;
                var loadResult = linkType.ReloadInternal(m_options.RawData.DoReloadFrom ? m_options.FilePath : "", m_options.RawData.IsRevitInAPIMode);
                System.Text.StringBuilder prompt = new System.Text.StringBuilder();
                foreach (KeyValuePair<String, LinkLoadResult> pair in loadResult.GetNestedLinkLoadResults())
                {
                    if (pair.Value.LoadResult == LinkLoadResultType.LinkLoadBadData)
                        prompt.AppendFormat("{0}\n", pair.Key); // name of removed topo
                    else if (pair.Value.LoadResult == LinkLoadResultType.LinkLoadLocalUnloaded)
                        ErrorHandlingUtils.GetInstance().AddReadLandXMLWarning(pair.Key); // warning message
                }
                // Example: two surfaces with bad data give a two-line prompt, each name followed
                // by a newline, shown in an expandable dialog.
                if (prompt.Length > 0
                    && !ErrorHandlingUtils.GetInstance().ShowExpandTaskDialog(SiteLinkerResources.RemovedSurfacesDuringReload, prompt.ToString()))
                {
                    throw new AbortSiteLinkException("Reloading cancelled.");
                }
                m_options.RawData.SetLinkLoadResult(loadResult);
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException e)
            {
                // Can't get any valid surface from current file.
                ErrorHandlingUtils.GetInstance().ShowLinkError(ErrorType.NoValidSurface, e.Message);

                throw new AbortSiteLinkException("No valid surface in file."); // cancel link
            }
        }

        /// <summary>
        /// Makes one ToposurfaceData per surface, in file order. Only faces not marked invisible
        /// are kept, and points are converted to Revit internal units. A surface with no faces
        /// still yields an entry, with an empty face list.
        /// </summary>
        private IList<ToposurfaceData> GenToposurfaceData(SiteFile SiteFile)
        {
            var topoDatas = new List<ToposurfaceData>();
            foreach (var surface in SiteFile.Surfaces)
            {
                IList<IList<int>> faces = new List<IList<int>>();
                var list = surface.Faces;
                if (list.Count > 0)
                {
                    foreach (var f in surface.Faces)
                    {
                        if (!f.Invisible)
                            faces.Add(f.Indices);
                    }
                }
                var points = SiteFile.Units.ConvertToRevitInternalUnits(surface.Points);

                var topoData = new ToposurfaceData(surface.Name, points, faces);
                topoDatas.Add(topoData);
            }
            return topoDatas;
        }

        /// <summary>
        /// Saves the file's coordinate system to the link type, or empty strings when it has none.
        /// It then reuses the project location named DefaultLocation for that site, matched by
        /// exact name, or creates one. A valid reference point gives that location the file's
        /// local-to-projected transform; otherwise its position is reset to zero.
        /// </summary>
        private void UpdateGeoLocation(SiteFile file, Document doc, TopographyLinkType linkType)
        {
            var locationSetName = "DefaultLocation";
            var DCS_str = string.Empty;
            var expectedDCS_str = string.Empty;
            if (file.HasValidCS)
            {
                DCS_str = file.CoordinateSysName;
                expectedDCS_str = file.CoordinateSystem;
            }
            var site = SiteLocation.SaveToLinkType(doc, linkType.Id, DCS_str, expectedDCS_str);
            ProjectLocation projectLocation = null;
            // find existing location bind to site
            foreach (var element in new FilteredElementCollector(doc).WherePasses(new ElementClassFilter(typeof(ProjectLocation))).ToElements())
            {
                var pj = element as ProjectLocation;
                if (pj.GetSiteLocation().Id == site.Id && pj.Name == locationSetName)
                {
                    projectLocation = pj;
                    break;
                }
            }
            if (projectLocation == null)
                projectLocation = ProjectLocation.Create(doc, site.Id, locationSetName);
            if (file.HasValidRefPoint)
                projectLocation.SetProjectedSpaceToLocalTrf(file.CoordinateSysName, file.Units.ConvertToRevitInternalUnits(file.LocalPoint), 1.0, file.GridPoint, file.RotationAngle, file.Scale);
            else
                projectLocation.SetProjectPosition(XYZ.Zero, new ProjectPosition(0, 0, 0, 0));

            // The no-valid-ref-point error appears only when all hold: the file has a reference
            // point that is not valid, placement is shared, and the active site has a non-blank
            // geographic coordinate system.
            if (file.HasRefPoint && !file.HasValidRefPoint && m_options.Placement == ImportPlacement.Shared && !string.IsNullOrWhiteSpace(doc.ActiveProjectLocation.GetSiteLocation().GeoCoordinateSystemDefinition))
                ErrorHandlingUtils.GetInstance().ShowLinkError(ErrorType.NoValidRefPoint);
        }

        /// <summary>
        /// Refreshes an existing link type from its file. It replaces the surface data and file
        /// size, updates geolocation, and only then runs the size and validity checks, which may
        /// still abort.
        /// </summary>
        public void UpdateTopographyLinkData()
        {
            var doc = m_options.OriginalDocument;
            var id = m_options.ExistingTopographyLinkSymbolId;
            var siteFile = LoadSiteFile();
            var surfDataList = GenToposurfaceData(siteFile);
            var linkType = doc.GetElement(id) as TopographyLinkType;
            linkType.SetSurfacesData(surfDataList);
            linkType.UpdateFileSize(siteFile.Size);
            UpdateGeoLocation(siteFile, doc, linkType);

            CheckSurfaceSizeAndValidation(linkType);
        }
    }

    public class SiteLinkerUtils
    {
        public static bool CheckDCVersion(string minimalVersion)
        {
            bool bValid = true;
            try
            {
                var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall");
                foreach (string subkey_name in key.GetSubKeyNames())
                {
                    var subkey = key.OpenSubKey(subkey_name);
                    String displayName = null;
                    String version = null;
                    // A missing value stops the reads at that point and leaves the rest null. A
                    // matching name with no version then makes Version.Parse throw, and the outer
                    // catch leaves the result true.
                    try
                    {
                        displayName = subkey.GetValue("DisplayName").ToString();
                        version = subkey.GetValue("DisplayVersion").ToString();
                    }
                    catch (Exception)
                    { }
                    subkey.Close();
                    if (displayName == "Autodesk Desktop Connector")
                    {
                        bValid = (System.Version.Parse(version).CompareTo(System.Version.Parse(minimalVersion)) >= 0);
                        // Stops at the first matching entry, so later entries with the same name
                        // are not compared.
                        break;
                    }
                }
                key.Close();
            }
            catch (Exception)
            { }
            return bValid;
        }
    }

    #endregion
}
