// Stand-in for the steel modelling libraries: the steel engine's units, one unit a quantity type.
using System.Collections.Generic;

namespace Autodesk.AdvanceSteel.DotNetRoots.Units
{
    public class UnitsSet
    {
        private readonly Dictionary<Unit.eUnitType, Unit> _units = new Dictionary<Unit.eUnitType, Unit>();

        public void SetUnit(Unit.eUnitType type, int unitKey, int reprKey, int precisionKey)
        {
            Unit unit = new Unit();
            unit.setKeys(unitKey, reprKey, precisionKey);
            _units[type] = unit;
        }

        public Unit GetUnit(Unit.eUnitType type)
        {
            return _units.TryGetValue(type, out Unit unit) ? unit : null;
        }
    }
}
