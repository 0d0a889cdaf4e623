// Stand-in for the plant cloud data library: the items that a check-out of project items hands back.
using System.Collections.Generic;

namespace Autodesk.ProcessPower.P360.Data
{
    public class CheckOutProjectItemsInfo
    {
        public List<ProjectItemInfo> Items { get; set; }
    }
}
