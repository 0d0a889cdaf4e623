// Stand-in for the host's API: the callbacks through which the host hands its steel element work to the steel add-in.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB.Steel
{
    public interface ISteelModelCallback
    {
        bool AddFabricationDataFromUpgrader(Document doc, ISet<ElementId> arrIds);
        IList<ElementId> AddFabricationData(Document doc, IList<ElementId> arrIds, bool forceExecutionOfDelayedTasks);
        bool ConnectionTypeOrInputChanged(Document doc, ElementId connectionId, bool bTypeChanged);
        int GetCodeCheckStatus(Document doc, ElementId connectionId);
        bool BreakConnection(Document doc, ElementId connectionId);
        void ElementsDeleted(Document doc, IList<ElementId> arrIdsDeleted, IList<Guid> arrUidsDeleted);
        ISteelElement GetObject(Document doc, Guid uid);
        bool ProjectBecomesCentral(Document doc);
        bool ReloadLatest(Document doc, string strCentralExtModelId, int nAlreadySyncdChanges);
        bool PrepareForCheckin(Document doc);
        bool SaveModelData(Document doc);
        void CheckinEnded(Document doc);
        void DelayedPropagationStarted(Document doc);
        void DelayedPropagationEnded(Document doc);
        void GetElementsToCheckout(Document doc, out ISet<ElementId> ids);
        bool AreChangesRegistered(Document doc);
        void UpdateExternalModel(Document doc);
        void GetBeamModifiersGeometry(Document doc, ElementId id, out IList<Plane> planes);
        bool AddConnectionIdRequiringRefresh(Document doc, ElementId connId);
        bool IsInputElementForADetailedConnection(Document doc, ElementId id);
        bool CreateUserConnectionTemplate(Document doc, ElementId connectionId, IList<Reference> drivenMembers, IList<Reference> removedMembers, bool creationMode, out IntPtr templateData, out int nTemplateDataSize, out string templateHash, out Guid templateUniqueId, out IList<int> rejectedDrivenMembersPos);
        void FreeBuffer(IntPtr buffer);
        void ExecuteDelayedTask(Document doc);
        void ExecuteConnectionUpdate(Document doc, string strUid, string strUpdateData);
        bool IsAnyTaskInProgress(Document document);
        void OnCopyElements(Document sourceDoc, ISet<ElementId> arrIdsCopied, Guid cutId);
        void InitializeTargetDoc(Document targetDoc, Guid cutId);
        void OnPasteElements(Document targetDoc, Guid cutId, IDictionary<ElementId, ElementId> idsMap);
        bool SetForceSyncExecution(Document doc, bool bNewVal);
        void LoadSteelEngine();
        bool DisconnectFabricationModelElements(Document doc, ElementId elemId, out IDictionary<ElementId, Guid> disconnectedElements);
        void RollbackFailedFabricationElementDisconnect(Document doc, ElementId elemId, IDictionary<ElementId, Guid> disconnectedElements);
        bool SplitElement(Document doc, ElementId oldElemId, ElementId newElemId, IDictionary<ElementId, Guid> disconnectedElements);
        void OnReplaceDummyParents(Document targetDoc, ElementId elemId, bool accepted, IDictionary<Guid, Guid> idsMap);
        void AfterReplaceDummyParents(Document targetDoc);
        void OnCutWillBeDestroyed(Guid cutId);
        ElementId GetDefaultMaterialId(Document doc, GeomObjectType type);
        void OnUndo(Document document, Guid uid);
        void OnRedo(Document document, Guid uid);
        bool CreateUndoItemForSteelElementsChanges(Document document, bool bCommitting, TransactionStatus status);
        void GetSubelementInfo(Document document, Guid uid, out ElementId parendId, out int subelementKey);
        void ClearUndoItemInfo(Document document, Guid undoItemId);
        void StartPasteEditMode(Document doc);
        void StartDragging(Document Doc);
        void EndDragging(Document Doc);
        void RequestSteelModelUpdateOnUpgrader(Document doc, Guid upgraderGuid);
        bool CreatePreviewDetailedConnection(Document document, Reference selection, out ISet<ElementId> tempElements);
        bool ConnectionOverrideParametersChanged(Document doc, ElementId id);
        int GetDetailedParametersBuffer(Document doc, ElementId tempConnectionId, out nint detailedData);
        bool PropagateConnection(Document document, ElementId connectionId);
        bool GetTaskData(Document doc, Guid taskId, out IntPtr taskData, out int nDataSize);
        void ExecuteTask(Document docSource, Guid taskId, System.IntPtr taskData, int nDataSize, out System.IntPtr taskResult, out int nTaskResultSize);
        void TaskExecuted(Document doc, Guid taskId, int nDataSize, IntPtr taskData, ISet<ElementId> rvtIdsForWhichGraphicsIsAlreadyUpdated, IList<SteelElementGeometryHistoryData> geomData);
        bool IsElementCalculating(Document doc, ElementId id);
        bool IsElementAboutToBeCalculated(Document document, ElementId elemId);
        bool TaskExists(Document doc, Guid taskId);
        bool ModifyExternalObject(Document doc, Guid extId, IList<Reference> parents, GeomObjectType type, IList<CurveLoop> crvLoop, XYZ normal);
        void ExcludeFromConnectionAndCreateRevitElements(Document doc, ElementId connId, IList<Reference> removedComponents);
        void MaterialWasRemoved(Document doc, ElementId materialId);
        bool CreateExternalElement(Document doc, ElementId id, GeomObjectType type, IList<CurveLoop> crvLoop, IList<Reference> parents, XYZ normal, out int subelementKey);
        bool CreateExternalElement(Document doc, ElementId id, GeomObjectType type, IList<XYZ> presetAdditionalPoints, IList<Guid> pointsUids);
        bool CreateExternalElement(Document doc, ElementId id, GeomObjectType type, IList<Reference> refs, XYZ pickPoint, out int subelementKey);

    }
}
