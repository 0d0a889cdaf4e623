// Stand-in for the cloud model server's client-server library: a GUID as the data contracts carry it.
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [Serializable]
    public class GUIDValue : IEquatable<GUIDValue>
    {
        public static readonly GUIDValue Invalid = new GUIDValue(Guid.Empty);

        public GUIDValue(Guid guid)
        {
            GUID = guid;
        }

        public Guid GUID { get; set; }

        public bool Equals(GUIDValue other) => other != null && other.GUID == GUID;

        public override bool Equals(object obj) => Equals(obj as GUIDValue);

        public override int GetHashCode() => GUID.GetHashCode();

        public override string ToString() => GUID.ToString();
    }
}
