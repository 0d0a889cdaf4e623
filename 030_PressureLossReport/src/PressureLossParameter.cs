namespace PressureLossReport
{
    /// <summary>A field of the report: whether it shows (Display), whether the report lists it (Selected), and where.</summary>
    public class PressureLossParameter
    {
        public PressureLossParameter()
        {
        }

        public PressureLossParameter(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public bool Display { get; set; } = true;
        public bool Selected { get; set; }
        public int DisplayOrder { get; set; } = -1;
    }
}
