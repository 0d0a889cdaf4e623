/*
 * Carries the line groups collected by GetPipeLineGroupsRequest back to the caller.
 */
using Autodesk.ProcessPower.P360.Data;
using System.Collections.Generic;


namespace PnIDModeler.Web
{
    public class GetPipeLineGroupsResponse : P360Response
    {
        public List<PnIdLineGroup> PipeLineGroups { get; internal set; }
    }
}
