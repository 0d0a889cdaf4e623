// Stand-in for the steel modelling library: a folded plate, plates joined by fold relations.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class FoldedPlate : Plate
    {
        public List<PlateFoldRelation> GetAllFoldRelations() =>
            (Database?.Objects ?? Enumerable.Empty<CADAccess.FilerObject>()).OfType<PlateFoldRelation>().Where(r => r.FoldedPlateParent == this).ToList();

        public override void Accept(VisitorBase visitor) => visitor.visit_FoldedPlate(this);
    }
}
