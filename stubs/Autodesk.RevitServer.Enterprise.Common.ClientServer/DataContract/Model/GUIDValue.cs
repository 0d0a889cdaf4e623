// Stand-in for the model server's client-server library: a GUID as the data contracts carry it.
using System;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model
{
    [Serializable]
    public class GUIDValue
    {
        public GUIDValue(Guid guid)
        {
            GUID = guid;
        }

        public Guid GUID { get; private set; }

        public static GUIDValue NewGUIDValue()
        {
            return new GUIDValue(Guid.NewGuid());
        }

        public override string ToString()
        {
            return GUID.ToString();
        }
    }
}
