// Stand-in for the steel data objects library: a steel material as the engine's material table holds it.
namespace ASDataObjects.AstorBase
{
    public class Material
    {
        public int Group { get; set; }
        public string Key { get; set; }
        public string RunName { get; set; }
        public double Fu { get; set; }
        public double Fy { get; set; }
        public double E { get; set; }
        public double weight { get; set; }
        public string HatchPattern { get; set; }
    }
}
