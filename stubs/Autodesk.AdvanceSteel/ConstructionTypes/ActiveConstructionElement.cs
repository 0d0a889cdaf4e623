// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ConstructionTypes.ActiveConstructionElement, with the members its callers use.
namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public partial class ActiveConstructionElement : global::Autodesk.AdvanceSteel.ConstructionTypes.ConstructionElement
    {
        public int NumberOfDrivenConObj { get; set; }
        public global::Autodesk.AdvanceSteel.ConstructionTypes.PassiveConstructionObject GetDrivenConObj(int p0) { return default; }
        public static void setConstructionUpdateValidator(object p0) { }
        public bool IsKindOf(object p0) { return default; }
        public bool HasDrivingPassiveConstructionObject { get; set; }
        public object DrivingPassiveConstructionObject { get; set; }
        public int getAttributeStatus(object p0) { return default; }
        public interface IConstructionUpdateValidator
        {
        }
    }
}
