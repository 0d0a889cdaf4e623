/*
 * Defers PrepareRevitDynamoModelForExecution to Revit's external-event callback, where the Revit
 * API may be used. Raise records whether Dynamo's UI should show and signals the event, and Revit
 * later calls Execute on this handler.
 */
using System;
using Autodesk.Revit.UI;
using UIFrameworkServices;

namespace DynamoPlayerForRevit
{
    internal class DynamoStartOrRestartEvent : IExternalEventHandler
    {
        private readonly ExternalEvent _exEvent;
        private readonly object _opLock = new object();
        readonly PlayerHostDynamoRevit _host;
        bool _showUI;

        public DynamoStartOrRestartEvent(PlayerHostDynamoRevit host)
        {
           _host = host;
           _exEvent = ExternalEvent.Create(this);
        }

        /// <summary>
        /// Raising external event to prepare dynamo model
        /// </summary>
        /// <param name="showUI">Decides if Dynamo UI open after execution or not</param>
        public void Raise(bool showUI)
        {
            _showUI = showUI;
            _exEvent.Raise();
        }

        public String GetName()
        {
            return "${HostApp} RevitPlayer DynamoStartOrRestartEvent";
        }

        public void Execute(UIApplication uiApp)
        {
            // Holds the lock so the host call and the clearing of the flag happen as one step.
            lock (_opLock)
            {
                if (_host != null)
                {
                    _host.PrepareRevitDynamoModelForExecution(_showUI);
                };
                _showUI = false;
            }
        }
    }
}
