/*
 * Connects Revit's dockable "Changes" pane to a lazily created ChangesModelessUI, through one
 * shared instance reached with GetInstance. RegisterLBDockablePanel must run first, because it
 * stores the UI-controlled application and creates the WPF page; until then IsShown, Show and Hide
 * do nothing. Document and view events reach the modeless UI only once it exists, which happens
 * when the pane is shown or when a view activates while the pane is visible. Data pushed to the
 * web page is queued onto the page's dispatcher, and data the page pulls comes back from the
 * modeless UI. ExecuteDynamoScripts runs the Dynamo scripts named by the rules associated with a
 * local element.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.LightboxDB;
using Dynamo.Applications;
using Dynamo.Nodes;
using LightboxCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.LightboxUI
{
    public class DockablePaneHelper
    {
        /// <summary>
        /// Fixed identifier under which the pane is registered and later looked up; registration
        /// and every GetDockablePane call must use this same value.
        /// </summary>
        DockablePaneId m_LBDockablePaneId = new DockablePaneId(new Guid("AC5F914E-1771-42DB-B666-B49AB6D9F428"));
        UIControlledApplication m_RvtUIControlledApp;
        // Kept as an object, so the helper loads where WPF is absent (the page is made when the pane is registered).
        object m_DockablePanePageObject;
        /// <summary>
        /// Typed view of the stored page object: the getter casts it, so reading it before anything
        /// is stored yields null, and the setter stores the page as an object.
        /// </summary>
        ExternalModelChangesPanePage m_DockablePanePage { get => (ExternalModelChangesPanePage)m_DockablePanePageObject; set => m_DockablePanePageObject = value; }
        /// <summary>
        /// Created on the first RegisterModelessUI call and kept afterwards, even after Unregister;
        /// every forwarding member checks it for null first.
        /// </summary>
        ChangesModelessUI m_ModelessUI;

        static DockablePaneHelper Instance;

        public DockablePaneId LBDockablePaneId
        {
            get { return m_LBDockablePaneId; }
        }

        // ---------------------------------------
        public static DockablePaneHelper GetInstance()
        {
            // Created on first use and returned unchanged by every later call.
            if (DockablePaneHelper.Instance == null)
            {
                DockablePaneHelper.Instance = new DockablePaneHelper();
            }

            return DockablePaneHelper.Instance;
        }

        // ---------------------------------------
        public void RegisterLBDockablePanel(UIControlledApplication uiControlledApp)
        {
            // A null application is ignored, which leaves the helper unregistered, so IsShown
            // stays false.
            if (uiControlledApp != null)
            {
                m_RvtUIControlledApp = uiControlledApp;
                m_DockablePanePage = new ExternalModelChangesPanePage();

                string title = "Changes";
                // The page is both the pane's content and its IDockablePaneProvider, so Revit
                // calls its SetupDockablePane with this registration.
                uiControlledApp.RegisterDockablePane(m_LBDockablePaneId, title, m_DockablePanePage);
            }
        }

        // ---------------------------------------
        public bool IsShown()
        {
            bool shown = false;
            // Reports false until a pane has been registered, and also when Revit returns no pane
            // for the id.
            if (m_RvtUIControlledApp != null)
            {
                DockablePane pane = m_RvtUIControlledApp.GetDockablePane(m_LBDockablePaneId);
                if (pane != null && pane.IsShown() == true)
                {
                    shown = true;
                }
            }

            return shown;
        }

        // ---------------------------------------
        public void OnViewActivated(UIApplication uiApp, Document doc, View view)
        {
            if (doc != null)
            {
                // The modeless UI is registered only while the pane is visible, but an existing
                // one still receives the activation when the pane is hidden.
                if (IsShown())
                {
                    RegisterModelessUI(uiApp);
                }

                m_ModelessUI?.OnViewActivated(doc, view);
            }
        }

        internal void SetDefaultPaletteData(Document doc)
        {

            m_ModelessUI?.SetDefaultDocumentStateAndUpdatePalette(doc);
        }

        public void OnAppDockableFrameVisibilityChanged(UIApplication uiApp, bool shown)
        {
            if (shown == true)
            {
                RegisterModelessUI(uiApp);
            }
            else
            {
                // On hide, the palette is reset to the default state for the active document
                // before unregistering; with no active document, null is passed on.
                m_ModelessUI?.SetDefaultDocumentStateAndUpdatePalette(uiApp?.ActiveUIDocument?.Document);
                m_ModelessUI?.Unregister();
            }
        }

        internal void OnDocumentOpened(Document document)
        {
            m_ModelessUI?.OnDocumentOpened(document);
        }
        internal void OnDocumentClosing(Document doc)
        {
            m_ModelessUI?.OnDocumentClosing(doc);
        }
        internal void OnDocumentChanged(Document doc)
        {
            m_ModelessUI?.OnDocumentChanged(doc);
        }
        internal void OnDocumentSaving(Document doc)
        {
            m_ModelessUI?.OnDocumentSaving(doc);
        }


        public void IgnoreChanges()
        {
            m_ModelessUI?.IgnoreCurrentExternalChangesForCurrentSelectedElement();
        }

        public void ApplyRules()
        {
            m_ModelessUI?.ApplyRulesOnCurrentExternalChangesForCurrentSelectedElement();
        }

        public void Show(UIApplication uiApp)
        {
            if (m_RvtUIControlledApp != null)
            {
                // Registering first guarantees that m_ModelessUI is set, so the unguarded call
                // below can't meet null.
                RegisterModelessUI(uiApp);

                DockablePane pane = m_RvtUIControlledApp.GetDockablePane(m_LBDockablePaneId);
                if (pane != null)
                {
                    // Data and palette are refreshed just before the pane opens, so it shows
                    // current data; an already visible pane is left as it is.
                    if (pane.IsShown() == false)
                    {
                        m_ModelessUI.UpdateCurrentDataAndPalette(uiApp?.ActiveUIDocument?.Document);
                        pane.Show();
                    }
                }
            }
        }

        public void Hide()
        {
            m_RvtUIControlledApp?.GetDockablePane(m_LBDockablePaneId)?.Hide();
        }

        // ---------------------------------------
        public void ChangesUpdated(JSExternalModelChangesData data)
        {
            // BeginInvoke queues the update on the page's UI thread and returns at once, so
            // callers on other threads can push data; with no page, nothing is queued. The next
            // three methods use the same pattern.
            m_DockablePanePage?.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                m_DockablePanePage.ChangesDataUpdated(data);
            }));
        }

        public void DocDataUpdated(JSRevitDocState data)
        {
            m_DockablePanePage?.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                m_DockablePanePage.DocDataUpdated(data);
            }));
        }

        internal void ShowDuringCheckForChanges(bool show)
        {
            m_DockablePanePage?.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                m_DockablePanePage.ShowDuringCheckForChanges(show);
            }));
        }

        public void LocalHighlightedElementSelectionChanged(JSExternalModelElementData param)
        {
            m_DockablePanePage?.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                m_DockablePanePage.SelectionChanged(param);
            }));
        }

        public JSExternalModelChangesData GetModelChangesData()
        {
            // Each getter returns null while no modeless UI exists, and the browser interop then
            // hands the page a null JSON string.
            return m_ModelessUI?.CurrentChangesDataCollector?.GetJSModelChangesData();
        }

        public JSRevitDocState GetDocState()
        {
            return m_ModelessUI?.GetActiveDocumentState();
        }

        public JSExternalModelElementData GetSelectedLocalElementData()
        {
            return m_ModelessUI?.GetSelectedLocalElementData();
        }

        internal void UpdatePalette(Document doc)
        {
            m_ModelessUI?.UpdateCurrentDataAndPalette(doc);
        }

        internal void RegisterModelessUI(UIApplication uiApp)
        {
            // One modeless UI is reused across registrations, and Register is called again on
            // every show or qualifying activation.
            if (m_ModelessUI == null)
            {
                m_ModelessUI = new ChangesModelessUI(uiApp);
            }

            m_ModelessUI.Register();
        }

        internal void ChangesCalculationFinished(Document doc)
        {
            // Results are forwarded only while the pane is visible.
            if (IsShown())
            {
                m_ModelessUI?.ChangesCalculationFinished(doc);
            }
        }

        internal void ExecuteDynamoScripts(Document doc, ElementId localElemId)
        {
            // Each rule of the element's associations runs its script ("<rule name>.dyn") from the script folder
            // (relative to the working folder, as the state dump's files are), on a fresh engine model with the element selected.
            var folder = new DynamoScriptPlayerSettings().Path;
            var projectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(doc);
            var rulesRepo = Engine.GetRulesSetRepository(projectId);
            // Rule sets that can't be found add no rules, and Distinct keeps a rule shared by
            // several rule sets from running twice.
            var ruleIds = Engine.GetAssociationsRepository(projectId).FindByLocalId(localElemId.ToString())
                .SelectMany(assoc => rulesRepo.FindById(assoc.RulesSetId)?.Rules ?? new List<Guid>()).Distinct();
            foreach (var ruleId in ruleIds)
            {
                var script = Path.Combine(folder, Engine.RulesManager.GetRuleById(ruleId)?.Name + ".dyn");
                var data = new DynamoRevitCommandData
                {
                    Application = new UIApplication(doc.Application),
                    JournalData = new Dictionary<string, string> { { "dynShowUI", "false" }, { "dynAutomation", "true" }, { "dynModelShutDown", "true" } },
                };
                // The Dynamo command must succeed before RevitDynamoModel is used; if the script
                // file is missing, the rule is skipped without starting Dynamo.
                if (File.Exists(script) && new DynamoRevit().ExecuteCommand(data) == Result.Succeeded)
                {
                    DynamoRevit.RevitDynamoModel.OpenFileFromPath(script, true);
                    var workspace = DynamoRevit.RevitDynamoModel.CurrentWorkspace;
                    // Every element-selection node in the opened workspace is pointed at the local
                    // element before the run.
                    foreach (var selection in workspace.Nodes.OfType<DSModelElementsSelection>())
                    {
                        selection.UpdateSelection(new[] { doc.GetElement(localElemId) });
                    }
                    workspace.Run();
                }
            }
        }

        internal void ExecuteAllChangesRequests(Document doc)
        {
            m_ModelessUI?.ExecuteAllRequests();
        }
    }
    internal class DynamoScriptPlayerSettings
    {
        /// <summary>
        /// Relative folder name, joined to each script's file name by Path.Combine in
        /// ExecuteDynamoScripts.
        /// </summary>
        public string Path { get; set; } = "Scripts";
    }
}
