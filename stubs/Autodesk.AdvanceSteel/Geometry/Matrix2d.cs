// Stand-in for the steel modelling library: a coordinate system in a plane; its callers only make the identity.
using System;

namespace Autodesk.AdvanceSteel.Geometry
{
    [Serializable]
    public class Matrix2d
    {
    }
}
