// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.CADAccess.ClassTypeFilter, with the members its callers use.
namespace Autodesk.AdvanceSteel.CADAccess
{
    public partial class ClassTypeFilter
    {
        public int Filter(object p0) { return default; }
        public void AppendAcceptedClass(object p0) { }
        public void AppendAcceptedBaseClass(object p0) { }
        public void AppendRejectedBaseClass(object p0) { }
    }
}
