namespace EnergyAnalysis.Dialogs
{
    /// <summary>
    /// One systems analysis workflow of the host, as the Systems Analysis dialog lists it by name.
    /// </summary>
    public class Simulation
    {
        public Simulation(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
