/*
 * Carries the drawing rows from GetDrawingsListRequest, whose Urn and thumbnail properties may
 * still be filling in.
 */
namespace PnIDModeler.Web
{
    using System.Collections.Generic;

    using Autodesk.ProcessPower.P360;
    using Autodesk.ProcessPower.P360.Data;

    public class GetDrawingsListResponse : P360Response
    {
        public List<Row> DrawingsList { get; internal set; }
    }
}
