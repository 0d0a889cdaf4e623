/*
 * Binds handlers to the Revit command looked up by IDS_CONDUCTOR_CABLE_DIALOG and holds the
 * document and UI state that the settings pages read through ServerApp.Instance. OnStartup
 * registers this object with ServicesManager and then binds the can-execute and execute handlers;
 * OnShutdown unbinds them. When the command runs, the execute handler opens a transaction and
 * stores the active document and UI application. It then shows the cable settings dialog and
 * commits only when the dialog returns true.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using UserInterfaceUtility.Framework.Locale;
using Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties;

namespace Autodesk.Revit.Addin.ElectricalConductorCableUI
{
    internal class ServerApp : IExternalApplication
    {
        /// <summary>
        /// Pairs a Revit command name with its two handlers, so binding and unbinding loop over one
        /// list.
        /// </summary>
        struct CommandBindingInfo
        {
            public string CommandId
            {
                get;
                set;
            }

            public EventHandler<CanExecuteEventArgs> CanExecuteHandler
            {
                get;
                set;
            }

            public EventHandler<ExecutedEventArgs> ExecutedHandler
            {
                get;
                set;
            }
        }

        private const string DIALOG_COMMAND_ID = "IDS_CONDUCTOR_CABLE_DIALOG";
        private UIApplication m_uiApp;
        private UIControlledApplication m_uiControlApp;
        private Document m_activeDocument;
        private ElectricalSetting m_activeElecSettings;
        private string m_language = null;
        /// <summary>
        /// Holds one entry; bindingCommands adds or removes exactly these handlers.
        /// </summary>
        private static readonly List<CommandBindingInfo> DialogCommandBindings = new List<CommandBindingInfo>()
        {
            new CommandBindingInfo()
            {
                CommandId = DIALOG_COMMAND_ID,
                CanExecuteHandler = conductorCableDialogCanExecute,
                ExecutedHandler = conductorCableDialogExecute

            }
        };

        public UIControlledApplication UIControlApp
        {
            get { return m_uiControlApp; }
        }

        public string Language
        {
            get { return m_language; }
        }

        /// <summary>
        /// Resolved from the ServicesManager container on each access; the first access throws
        /// NullReferenceException if ServicesManager.Application has not been set.
        /// </summary>
        public static ServerApp Instance
        {
            get
            {
                ServicesManager.Instance.TryGetService(out ServerApp serverApp);
                return serverApp;
            }
        }

        public UIApplication UIApp
        {
            get
            {
                return m_uiApp;
            }
            set
            {
                m_uiApp = value;
            }
        }

        public Document ActiveDocument
        {
            get
            {
                return m_activeDocument;
            }
            // Setting the document also reloads ElecSettings for it, so ElecSettings matches the
            // last document set.
            set
            {
                m_activeDocument = value;
                m_activeElecSettings = ElectricalSetting.GetElectricalSettings(m_activeDocument);
            }
        }

        public ElectricalSetting ElecSettings
        {
            get
            {
                return m_activeElecSettings;
            }
        }

        public Result OnShutdown(UIControlledApplication uiApplication)
        {
            // Removes the handlers added at startup.
            bindingCommands(uiApplication, false);

            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication uiApplication)
        {
            m_uiControlApp = uiApplication;
            // Must come before bindingCommands and any use of Instance, because the service
            // container is built from this value on first access.
            ServicesManager.Application = this;
            bindingCommands(uiApplication);

            m_language = LocaleHelper.convertLanguage(uiApplication.ControlledApplication.Language.ToString());

            return Result.Succeeded;
        }


        private static void conductorCableDialogExecute(object sender, ExecutedEventArgs args)
        {
            var uiApp = sender as UIApplication;
            if (null == uiApp)
            {
                UIFrameworkServices.DebugWarnService.warn("The ui app is null!", "Sample Owner", "07/23/2024");
                return;
            }

            Document activeDoc = args.ActiveDocument;
            SubTransaction subTransaction = null;
            Transaction transaction = null;
            // A SubTransaction can only start inside an open transaction; when starting it throws,
            // a full Transaction named by the cable settings resource is started instead.
            try
            {
                subTransaction = new SubTransaction(activeDoc);
                subTransaction.Start();
            }
            catch (Exception)
            {
                subTransaction = null;
                transaction = new Transaction(activeDoc, Resources.String_CableSettings);
                transaction.Start();
            }

            // The pages reach the document through Instance, so the document and UI app are set
            // before the dialog opens.
            var serverApp = Instance;
            serverApp.ActiveDocument = activeDoc;
            serverApp.UIApp = uiApp;
            bool? dialogResult = CableSettingsDlg.ShowDialog(uiApp);
            // Only a true result commits; a false or null result leaves the transaction
            // uncommitted here.
            if (dialogResult != null && (bool)dialogResult)
            {
                if (null != subTransaction)
                {
                    subTransaction.Commit();
                }
                else
                {
                    transaction.Commit();
                }
            }
        }


        private static void conductorCableDialogCanExecute(object sender, CanExecuteEventArgs e)
        {
            Document document = e.ActiveDocument;

            // The command is disabled when there is no document or the document is a family
            // document.
            if (null == document || (document.IsFamilyDocument))
            {
                e.CanExecute = false;
                return;
            }
            else
            {
                e.CanExecute = true;
            }
        }

        private void bindingCommands(UIControlledApplication application, bool bBinding = true)
        {
            foreach (var bindingInfo in DialogCommandBindings)
            {
                // Commands that cannot be looked up or bound are skipped without error.
                var commandId = RevitCommandId.LookupCommandId(bindingInfo.CommandId);
                if (null == commandId)
                { continue; }
                var bindingCommand = application.CreateAddInCommandBinding(commandId);
                if (null == bindingCommand)
                { continue; }

                if (bBinding)
                {
                    bindingCommand.CanExecute += bindingInfo.CanExecuteHandler.Invoke;
                    bindingCommand.Executed += bindingInfo.ExecutedHandler.Invoke;
                }
                else
                {
                    bindingCommand.CanExecute -= bindingInfo.CanExecuteHandler.Invoke;
                    bindingCommand.Executed -= bindingInfo.ExecutedHandler.Invoke;
                }
            }
        }
    }
}
