// Stand-in for the steel modelling library: a solid body of the modeler; no modeler runs here, so a body holds no solid.
using System;

namespace Autodesk.AdvanceSteel.Modeler
{
    public class ModelerBody : IDisposable
    {
        public void Dispose() { }
    }
}
