// Stand-in for the host's API: the host-side object behind a Guid-valued id.
using System;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.Proxy.DB
{
    public class GuidEnumProxy
    {
        public GuidEnumProxy(Guid guid)
        {
            Guid = guid;
        }

        /// <summary>Reads a Guid written as its eleven components, "0xee9720eb, 0x6bd9, 0x4829, 0x82, ...".</summary>
        public GuidEnumProxy(string guidString)
        {
            var parts = guidString.Split(',').Select(part => ulong.Parse(part.Trim().Substring(2), NumberStyles.HexNumber)).ToArray();
            Guid = new Guid((uint)parts[0], (ushort)parts[1], (ushort)parts[2], (byte)parts[3], (byte)parts[4], (byte)parts[5],
                (byte)parts[6], (byte)parts[7], (byte)parts[8], (byte)parts[9], (byte)parts[10]);
        }

        public Guid Guid { get; }
    }
}
