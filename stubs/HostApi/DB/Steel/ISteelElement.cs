// Stand-in for the host's API: a steel element as the host sees it, answered by the steel add-in.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Steel
{
    public interface ISteelElement
    {
        bool IsValid();
        GeomObjectType GetObjectType();
        Transform GetTrickTransform();
        bool GetGraphics(bool bShowDrivenFeatures, SteelElementGeometryData segd);
        Guid GetConnectionTypeGuid();
        bool TransformBy(Transform transform);
        bool SetUserDefinedPointPosition(XYZ pos);
        void UpdateFrom(ElementId id);
        void GetDeletionChildrenIds(out IList<ElementId> idsToDelete);
        IList<Guid> GetConnectedElementsUids();
        IList<Guid> GetConnectionInputIds();
        int GetSubelementKey();
        void GetSubelementsIds(out IList<Guid> subelements, out IList<int> subelementsKeys, out IList<Guid> directParents);
        IList<ElementId> GetSimpleComponentIds();
        ElementId GetDriverId();
        bool IsParameterModifiable(ElementId paramId);
        ParameterValue GetParameterValue(ElementId paramId);
        bool SetParameterValue(ElementId rvtParamId, ParameterValue value);
        void ListAllParams(out IList<ElementId> paramIds);
        void ListParams(out IList<ElementId> paramIds);
        bool IsParameterValid(ElementId paramId);
        bool GetNormal(out XYZ normal);
        CurveLoop GetCurveLoop();
        IList<Guid> GetModifiers(bool createdByConn);
        bool IsEditable();
        bool IsSketchEditable();
        void ElementHardChanged();
        bool HasNonModifierSubelements();
        bool IsModifierCreatedByConn();
        void GetGripPoints(out IDictionary<Guid, XYZ> gripPoints);
        bool IsCircularPattern();
        bool IsSubelementOfCustomConnection(ElementId connId);
    }
}
