/*
 * Carries the mapped document details from GetProjectItemInfoRequest to the caller.
 */
using Autodesk.ProcessPower.P360.Data;


namespace PnIDModeler.Web
{
    public class GetProjectItemInfoResponse : P360Response
    {
        public ProjectItemInfo ProjectItem { get; internal set; }
    }
}
