using Autodesk.Revit.DB;

namespace MemberForcesUI
{
    /// <summary>
    /// class with method control column
    /// </summary>
    public class PhysicalQuantitie 
    {
        /// <summary>
        /// Constructor 
        /// </summary>
        public PhysicalQuantitie(string name, double start, Status startStatus, double end, Status endStatus, ForgeTypeId specType, Units units)
        {
            Name = name;
            // Both ends share the spec type and units, so each row is entirely force or entirely
            // moment.
            Start = new Parameter(start, specType, units, startStatus);
            End = new Parameter(end, specType, units, endStatus);

        }
        /// <summary>
        /// field of type string  
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// field of type Parameter to indicate the start value  
        /// </summary>
        public Parameter Start {get;set;}

        /// <summary>
        /// field of type Parameter to indicate the value End   
        /// </summary>
        public Parameter End { get; set; }
    }

}
