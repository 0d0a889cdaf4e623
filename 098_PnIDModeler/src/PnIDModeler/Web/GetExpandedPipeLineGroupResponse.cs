/*
 * Carries the expanded line group built by GetExpandedPipeLineGroupRequest.
 */
using Autodesk.ProcessPower.P360.Data;

using Newtonsoft.Json;

namespace PnIDModeler.Web
{
    public class GetExpandedPipeLineGroupResponse : P360Response
    {
        public PnIdLineGroup LineGroup { get; internal set; }
    }
}
