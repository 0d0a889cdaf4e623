/*
 * Carries the single project found by GetProjectInfoRequest back to the caller.
 */
using Autodesk.ProcessPower.P360.Data;


namespace PnIDModeler.Web
{
    public class GetProjectInfoResponse : P360Response
    {
        public ProjectInfo Project { get; internal set; }
    }
}
