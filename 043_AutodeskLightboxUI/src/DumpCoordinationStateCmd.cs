#if UPGRADE
using System;
using System.IO;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using Autodesk.LightboxDB;

namespace Autodesk.LightboxUI
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class DumpCoordinationStateCmd : IExternalCommand
    {
        #region IExternalCommand Members

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            DockablePaneHelper lbPane = DockablePaneHelper.GetInstance();
            JSRevitDocState docData = lbPane.GetDocState();
            JSExternalModelChangesData changesData = lbPane.GetModelChangesData();
            JSExternalModelElementData elementData = lbPane.GetSelectedLocalElementData();

            string stateDesc = GetStateDescFromData(docData, changesData, elementData);

            var coordState = new CoordState()
            {
                _stateDesc = stateDesc,
                _docData = docData,
                _changesData = changesData,
                _elementData = elementData
            };

            var fileName = String.Format("LBCoordinationState_{0}.json", _callCount);
            try
            {
                using (StreamWriter stateFile = new StreamWriter(fileName, false))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.Serialize(stateFile, coordState);
                }
            }
            catch (Exception e)
            {
                var warning = "Error writing Lightbox coordination state to file " +
                    fileName + Environment.NewLine + e.Message;
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(warning);
            }
            _callCount++;

            return Result.Succeeded;
        }

        private String GetStateDescFromData(JSRevitDocState docData, JSExternalModelChangesData changesData, JSExternalModelElementData elementData)
        {
            String stateTxt;
            if (docData == null || docData.CloudModelReferencesNumber <= 0)
            {
                stateTxt = "Start coordination - Link cloud view";
                return stateTxt;
            }

            if (string.IsNullOrEmpty(docData.CurrentCloudModel))
            {
                stateTxt = "Select cloud view";
                return stateTxt;
            }

            if (docData.CurrentCloudModelHasAssociations == false)
            {
                stateTxt = "Start coordination - Create associations";
                return stateTxt;
            }
           
            
            if (changesData != null && (changesData.ModifiedElementsNo > 0 || changesData.DeletedElementsNo > 0))
            {
                if (elementData != null)
                {
                    stateTxt = "Apply Rules / Ignore";
                }
                else
                {
                    stateTxt = "Select associated element";
                }
            }
            else
            {
                stateTxt = "Check Changes";
            }

           
            return stateTxt;
        }

        struct CoordState
        {
            public String _stateDesc;
            public JSRevitDocState _docData;
            public JSExternalModelChangesData _changesData;
            public JSExternalModelElementData _elementData;
        }

        static int _callCount = 1;
        #endregion
    }
}
#endif
