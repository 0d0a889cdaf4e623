/*
 * Holds one cable type table row as strings: id, name, comments and four property values. Each
 * static column id is read from a field name through Utils.GetFieldName, so renaming a field also
 * changes its column id.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using ExternalDataMgrUI;
using Newtonsoft.Json;

namespace Autodesk.Revit.Addin.ElectricalConductorCableUI
{
    internal struct CableTypeData
    {
        public string id;
        public string name;
        public string comments;
        public string conductorMaterial;
        public string insulationMaterial;
        public string temperatureRating;
        public string cableCoreType;

        public static readonly string CommentsColumnId = Utils.GetFieldName<CableTypeData>(data => data.comments);
        public static readonly string ConductorMaterialColumnId = Utils.GetFieldName<CableTypeData>(data => data.conductorMaterial);
        public static readonly string InsulationMaterialColumnId = Utils.GetFieldName<CableTypeData>(data => data.insulationMaterial);
        public static readonly string TemperatureRatingColumnId = Utils.GetFieldName<CableTypeData>(data => data.temperatureRating);
        public static readonly string CableCoreTypeColumnId = Utils.GetFieldName<CableTypeData>(data => data.cableCoreType);
    };
}
