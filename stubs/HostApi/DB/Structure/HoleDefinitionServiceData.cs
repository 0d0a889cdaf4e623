// Stand-in for the host's API: what the host hands the hole definition server: the document and the bolt pattern's steel unique id.
using System;

namespace Autodesk.Revit.DB.Structure
{
    public class HoleDefinitionServiceData
    {
        public HoleDefinitionServiceData(Document document, Guid boltPatternUid)
        {
            Document = document;
            BoltPatternUid = boltPatternUid;
        }

        public Document Document { get; }
        public Guid BoltPatternUid { get; }
    }
}
