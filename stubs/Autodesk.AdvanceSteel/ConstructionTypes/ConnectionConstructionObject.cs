// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ConstructionTypes.ConnectionConstructionObject, with the members its callers use.
namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public partial class ConnectionConstructionObject : global::Autodesk.AdvanceSteel.ConstructionTypes.PassiveConstructionObject
    {
        public global::Autodesk.AdvanceSteel.Connection.Connection GetConnection() { return default; }
    }
}
