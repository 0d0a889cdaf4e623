// Stand-in for the host's UI framework: a ribbon context, with the ids of the providers whose panels it shows.
using System.Collections.Generic;

namespace UIFramework
{
    public class RibbonContext
    {
        public List<string> strProviderIdList { get; } = new List<string>();
    }
}
