// Stand-in for the desktop connector client library (Autodesk.DesktopConnector.API): the property values found for items.
using System.Collections.Generic;

namespace Autodesk.DesktopConnector.API
{
    public class PropertyValuesResult
    {
        public IEnumerable<PropertyValue> Values { get; set; }
    }
}
