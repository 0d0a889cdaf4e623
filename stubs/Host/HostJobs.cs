// Stand-in for the host CAD program: jobs that the host itself starts when the user acts in its own UI, and that it hands to
// what an add-in registered, e.g. the structural sections server when the user edits the section shape of the selected families.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.DB.Structure;

namespace Host
{
    public static class HostJobs
    {
        public static IDictionary<string, Func<HostSession, string>> Jobs { get; } = new Dictionary<string, Func<HostSession, string>>
        {
            ["STRUCTURAL_SECTION_SHAPE"] = UpdateStructuralSections,
            ["REVISIONS_ON_SHEET"] = ShowRevisionsOnSheet,
            ["DUCT_PRESSURE_LOSS_REPORT"] = session => PressureLossReportJob.Show(session, false),
            ["PIPE_PRESSURE_LOSS_REPORT"] = session => PressureLossReportJob.Show(session, true),
            ["VIEW_SHEET_SET"] = ViewSheetSetJob.Show,
            ["LINK_TOPOGRAPHY"] = LinkTopographyJob.Link,
            ["RELOAD_TOPOGRAPHY"] = LinkTopographyJob.Reload,
            ["TOPOGRAPHY_ACCURACY_UPGRADE"] = LinkTopographyJob.UpgradeAccuracy,
            ["PARAMETER_SELECT_WITH_DATA_TYPE"] = session => SelectParameter(session, (server, doc, names) =>
                server.SelectParameterWithDataType(doc, SpecTypeId.Length, new ProjectParameterAccess(), names, true)),
            ["PARAMETER_SELECT_PROHIBITING_DATA_TYPES"] = session => SelectParameter(session, (server, doc, names) =>
                server.SelectParameterProhibitingDataTypes(doc, new[] { SpecTypeId.Length }, new ProjectParameterAccess(), names, false)),
            ["PARAMETERS_MANAGE"] = ManageParameters,
            ["MACRO_MANAGER"] = MacroManagerJob.Show,
            ["REBAR_SPLIT"] = SplitRebar,
            ["BENDING_DETAIL_FIELD_PROPERTIES"] = EditBendingDetailField,
            ["REBAR_FREE_FORM"] = FreeFormRebarJob.Regenerate,
            ["BAR_TYPE_SPLICE_LENGTHS"] = session => EditBarType(session, RebarSpliceTypeUtils.SetEditedBarTypeId, "ID_REBAR_EDIT_SPLICE_LENGTHS"),
            ["BAR_TYPE_CRANKS"] = session => EditBarType(session, RebarCrankTypeUtils.SetEditedBarTypeId, "ID_REBAR_EDIT_CRANK"),
            ["STRUCTURAL_MEMBER_FORCES"] = UpdateMemberForces,
            ["ATF_TRANSLATE"] = AtfTranslationJob.Translate,
            ["ATF_TRANSLATE_GEOMETRY"] = AtfTranslationJob.TranslateGeometry,
            ["EXPORT_IFC"] = IfcExportJob.Export,
            ["TYPE_PROPERTIES_EXTERNAL_BUTTONS"] = session => ExternalButtons(session, false),
            ["EXTERNAL_BUTTON_CLICK"] = session => ExternalButtons(session, true),
            ["ALIGNMENTS"] = AlignmentJobs.Properties,
            ["ALIGNMENT_STATION_LABELS"] = AlignmentJobs.StationLabelSet,
            ["IDLE"] = IdleJob.Wait,
            ["STEEL_CONNECTION_PARAMETERS"] = SteelConnectionJobs.ModifyParameters,
            ["STEEL_CONNECTION_RANGES"] = SteelConnectionJobs.ModifyRanges,
            ["STEEL_HOLE_DEFINITION"] = SteelConnectionJobs.EditHoleDefinition,
            ["CLOUD_MODEL_PUBLISH"] = CloudModelJobs.Publish,
            ["RELOAD_LINKS"] = CloudModelJobs.ReloadLinks,
            ["SAVE_AS"] = CloudModelJobs.SaveAs,
            ["ANALYTICAL_AUTOMATION_TOLERANCES"] = AnalyticalAutomationJobs.Tolerances,
            ["ANALYTICAL_AUTOMATION_PHYSICAL_TO_ANALYTICAL"] = AnalyticalAutomationJobs.PhysicalToAnalytical,
            ["ANALYTICAL_AUTOMATION_IN_PLAN"] = AnalyticalAutomationJobs.InPlan,
            ["MANAGE_LINKS"] = ExternalDataJobs.ManageLinks,
            ["PICK_FILE"] = ExternalDataJobs.PickFile,
            ["SELECT"] = ExternalDataJobs.Select,
            ["SNAP"] = ExternalDataJobs.Snap,
            ["RESULTS_DASHBOARD"] = ResultsDashboardJob.Show,
        };

        /// <summary>The custom field server of the host's bending detail schedule fields.</summary>
        private static readonly Guid BendingDetailFieldServerId = new Guid("2E2052D7-FD50-410F-B931-DC249F698BCF");

        /// <summary>
        /// The host's Split Rebar Set tool ("REBAR_SPLIT:2,5" splits at bars 2 and 5; ":chain" after the indices splits the whole splice chain,
        /// ":constrain" constrains the parts): the selected set goes to the rebar interface an add-in registered, in one transaction.
        /// </summary>
        private static string SplitRebar(HostSession session)
        {
            var options = (session.JobArguments ?? string.Empty).Split(':');
            var document = session.ActiveUIDocument.Document;
            if (!(session.ActiveUIDocument.Selection.GetElementIds().Select(document.GetElement).OfType<Rebar>().FirstOrDefault() is Rebar rebar))
            {
                return "no rebar set selected";
            }
            if (ReinforcementUtils.RebarInterface == null)
            {
                return "no rebar interface";
            }
            var indices = new HashSet<int>(options[0].Split(',').Where(part => part.Length > 0).Select(int.Parse));
            session.Output.WriteLine($"host: splits rebar set {rebar.Id} at bars {string.Join(", ", indices)}");
            using (var transaction = new Transaction(document, "Split Rebar Set"))
            {
                transaction.Start();
                var ids = ReinforcementUtils.RebarInterface.SplitRebar(document, rebar.Id, indices, options.Contains("constrain"), options.Contains("chain"));
                transaction.Commit();
                return "sets " + string.Join(", ", ids.Select(id => $"{id.Value} ({(document.GetElement(id) as Rebar)?.NumberOfBarPositions} bars)"));
            }
        }

        /// <summary>
        /// A bending detail field of the active schedule, when the user edits its settings: the host hands them to the edit-properties servers of
        /// its bending detail field server; the settings one returns are printed.
        /// </summary>
        private static string EditBendingDetailField(HostSession session)
        {
            if (!(session.ActiveUIDocument.ActiveView is ViewSchedule schedule))
            {
                return "no schedule";
            }
            var service = ExternalServiceRegistry.GetService(BuiltInExternalServices.CustomFieldEditPropertiesService);
            var server = service.GetRegisteredServerIds().Select(service.GetServer).OfType<ICustomFieldEditPropertiesServer>()
                .FirstOrDefault(s => s.GetCustomFieldServerId() == BendingDetailFieldServerId);
            if (server == null)
            {
                return "no edit-properties server for bending detail fields";
            }
            session.Output.WriteLine($"host: edits the bending detail field of {schedule.Name} with {server.GetName()}");
            var edited = server.EditProperties(new BendingDetailCustomFieldProperties(schedule.Document), new ScheduleField(schedule), IntPtr.Zero);
            return edited == null ? "not edited" : "edited: " + Newtonsoft.Json.JsonConvert.SerializeObject(edited);
        }

        /// <summary>A button of the selected bar type's properties: the host notes the bar type being edited and runs its command.</summary>
        private static string EditBarType(HostSession session, Action<ElementId> setEditedBarType, string commandId)
        {
            var document = session.ActiveUIDocument.Document;
            if (!(session.ActiveUIDocument.Selection.GetElementIds().Select(document.GetElement).OfType<RebarBarType>().FirstOrDefault() is RebarBarType barType))
            {
                return "no bar type selected";
            }
            session.Output.WriteLine($"host: edits bar type {barType.Name}");
            setEditedBarType(barType.Id);
            return session.Run(commandId);
        }

        /// <summary>
        /// The properties of the selected type: each external-button parameter bound to its category shows the text its value provider
        /// gives, when the provider lists it; with click, the host calls the button's UI provider as the user clicks it.
        /// </summary>
        private static string ExternalButtons(HostSession session, bool click)
        {
            var document = session.ActiveUIDocument.Document;
            if (!(session.ActiveUIDocument.Selection.GetElementIds().Select(document.GetElement).FirstOrDefault() is Element element))
            {
                return "nothing selected";
            }
            var shown = new List<string>();
            foreach (var binding in document.ParameterBindings.Bindings)
            {
                if (!(binding.Key is ExternalDefinition definition) || !SpecTypeIdInternal.ExternalButton.Equals(definition.DataType)
                    || !(binding.Value is ElementBinding bound) || element.Category == null || !bound.Categories.Contains(element.Category))
                {
                    continue;
                }
                var provider = ParamDefExternalButtonValueProviderRegistry.GetProvider(definition.GUID);
                if (provider == null || !provider.ShouldBeListed(document))
                {
                    continue;
                }
                if (click)
                {
                    var clicked = Autodesk.Revit.UI.ParamDefExternalButtonUIProviderRegistry.GetProvider(definition.GUID)?.OnClickedButton(document, element.Id, ElementId.InvalidElementId);
                    session.Output.WriteLine($"host: clicked {provider.GetParameterName(document, ElementId.InvalidElementId)} of {element.Name}: {clicked}");
                }
                shown.Add($"{provider.GetParameterName(document, ElementId.InvalidElementId)} = {provider.GetStringRepresentation(document, element.Id, ElementId.InvalidElementId)}");
            }
            return shown.Count == 0 ? "no external buttons" : string.Join("; ", shown);
        }

        /// <summary>The member forces of the selected analytical members: the host hands them to the active member forces server, in one transaction.</summary>
        private static string UpdateMemberForces(HostSession session)
        {
            var service = (SingleServerService)ExternalServiceRegistry.GetService(BuiltInExternalServices.MemberForcesService);
            if (!(service.GetServer(service.GetActiveServerId()) is IMemberForcesServer server))
            {
                return "no member forces server";
            }
            var document = session.ActiveUIDocument.Document;
            var data = new MemberForcesServiceData(document, session.ActiveUIDocument.Selection.GetElementIds());
            session.Output.WriteLine($"host: member forces of {string.Join(", ", data.GetCurrentElements().Select(id => id.Value))} go to {server.GetName()}");
            using (var transaction = new Transaction(document, "Member Forces"))
            {
                transaction.Start();
                var handled = server.MemberForcesUpdate(data);
                transaction.Commit();
                return handled ? "handled" : "not handled";
            }
        }

        /// <summary>The section shape of the selected families: the host hands them to the active structural sections server.</summary>
        private static string UpdateStructuralSections(HostSession session)
        {
            var service = (SingleServerService)ExternalServiceRegistry.GetService(BuiltInExternalServices.StructuralSectionsService);
            if (!(service.GetServer(service.GetActiveServerId()) is IStructuralSectionsServer server))
            {
                return "no structural sections server";
            }
            var data = new StructuralSectionsServiceData(session.ActiveUIDocument.Document, session.ActiveUIDocument.Selection.GetElementIds());
            session.Output.WriteLine($"host: section shape of {string.Join(", ", data.GetCurrentElements().Select(id => id.Value))} goes to {server.GetName()}");
            return server.StructuralSectionsUpdate(data) ? "handled" : "not handled";
        }
    
        /// <summary>
        /// The host's Revisions on Sheet button: its own dialog (part 090's assembly, beside the host) for the selected sheets, else
        /// the active view when it is a sheet; the dialog saves the revisions the user picks.
        /// </summary>
        private static string ShowRevisionsOnSheet(HostSession session)
        {
            var uiDocument = session.ActiveUIDocument;
            var sheets = uiDocument.Selection.GetElementIds().Select(uiDocument.Document.GetElement).OfType<ViewSheet>().ToList();
            if (sheets.Count == 0 && uiDocument.ActiveView is ViewSheet active)
            {
                sheets.Add(active);
            }
            if (sheets.Count == 0)
            {
                return "no sheet";
            }
            session.Output.WriteLine($"host: opens the revisions on sheet dialog for {string.Join(", ", sheets.Select(s => s.SheetNumber))}");
            var dialog = Assembly.LoadFrom(Path.Combine(HostSession.AddInsFolder, "RevisionsOnSheetUI.dll"))
                .GetType("RevisionsOnSheetUI.Settings.RevisionsOnSheetSettingsDialog", true)
                .GetConstructor(new[] { typeof(Document), typeof(List<ViewSheet>) }).Invoke(new object[] { uiDocument.Document, sheets });
            var shown = dialog.GetType().GetMethod("ShowDialog").Invoke(dialog, null);
            return $"dialog closed: {shown}";
        }

        /// <summary>The active server of the external parameter service; null when no add-in serves it.</summary>
        private static IExternalParameterServer ParameterServer()
        {
            var service = (SingleServerService)ExternalServiceRegistry.GetService(BuiltInExternalServices.ExternalParameterService);
            return service.GetServer(service.GetActiveServerId()) as IExternalParameterServer;
        }

        /// <summary>
        /// The host's parameter dialog asks the parameter server for a parameter (its Select button), naming the parameters the
        /// model's elements already have; the parameters picked are printed.
        /// </summary>
        private static string SelectParameter(HostSession session, Func<IExternalParameterServer, Document, IList<string>, ParameterSelectionResult> select)
        {
            var server = ParameterServer();
            if (server == null)
            {
                return "no parameter server";
            }
            var document = session.ActiveUIDocument.Document;
            var names = document.AllElements.SelectMany(e => e.GetOrderedParameters()).Select(p => p.Definition.Name).Distinct().ToList();
            session.Output.WriteLine($"host: asks {server.GetName()} for a parameter; names taken: {string.Join(", ", names)}");
            var result = select(server, document, names);
            return result.Closures.Count == 0 ? "nothing picked" : "picked " + string.Join(", ", result.Closures.Select(c => c.TypeId));
        }

        /// <summary>The host's Manage Parameters button: the parameter server shows the project's parameters.</summary>
        private static string ManageParameters(HostSession session)
        {
            var server = ParameterServer();
            if (server == null)
            {
                return "no parameter server";
            }
            server.ManageParameters(session.ActiveUIDocument.Document, new ProjectParameterAccess());
            return "managed";
        }
    }
}
