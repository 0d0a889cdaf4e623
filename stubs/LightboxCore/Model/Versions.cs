// Stand-in for the viewer core library: the data-management service's reply for the versions of an item.
using System.Collections.Generic;
using LightboxCore.DM;

namespace LightboxCore.Model
{
    public class Versions
    {
        public List<VersionData> Data { get; set; }
    }
}
