// Stand-in for the viewer core library: a version's derivative manifest (what the model-derivative service made of it).
using System.Collections.Generic;

namespace LightboxCore.Derivatives
{
    public class Manifest
    {
        public string Urn { get; set; }
        /// <summary>"success" once the service made the derivatives; "pending" or "inprogress" while it makes them.</summary>
        public string Status { get; set; }
        public List<Derivative> Derivatives { get; set; }
    }
}
