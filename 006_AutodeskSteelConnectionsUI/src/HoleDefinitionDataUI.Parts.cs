using Autodesk.AdvanceSteel.Connection;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.SteelConnectionsUI
{
    public partial class HoleDefinitionDataUI
    {
        /// <summary>The part that the hole is made in; none when its part is gone.</summary>
        private static AtomicElement getElement(ConnectionHoleFeature hole)
        {
            return hole.GetOwner() as AtomicElement;
        }
    }
}
