// Stand-in for the steel modelling library: ASDataObjects.AstorBase.Material, with the members its callers use.
namespace ASDataObjects.AstorBase
{
    public partial class Material
    {
        public int Group { get; set; }
        public string Key { get; set; }
        public dynamic RunName { get; set; }
        public double Fu { get; set; }
        public double Fy { get; set; }
        public double E { get; set; }
        public dynamic weight { get; set; }
        public string HatchPattern { get; set; }
    }
}
