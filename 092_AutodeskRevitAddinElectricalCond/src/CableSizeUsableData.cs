/*
 * Row shape for cable size usability: id, name and an integer usable value, with the column id
 * taken from the usable field's name.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using ExternalDataMgrUI;
using Newtonsoft.Json;

namespace Autodesk.Revit.Addin.ElectricalConductorCableUI
{
    internal struct CableSizeUsableData
    {
        public string id;
        public string name;
        public int usable;

        public static readonly string CableSizeUsableColumnId = Utils.GetFieldName<CableSizeUsableData>(data => data.usable);
    }
}
