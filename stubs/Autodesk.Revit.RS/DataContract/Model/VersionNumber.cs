// Stand-in for the cloud model server's client-server library: a model's version: the major number counts model creations, the minor one saves.
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [Serializable]
    public class VersionNumber : IComparable<VersionNumber>
    {
        public VersionNumber()
            : this(-1, -1)
        {
        }

        public VersionNumber(int minor)
            : this(0, minor)
        {
        }

        public VersionNumber(int major, int minor)
        {
            Major = major;
            Minor = minor;
        }

        public int Major { get; set; }

        public int Minor { get; set; }

        /// <summary>A version that no save has given (the default one) is not valid.</summary>
        public bool isValid() => Minor >= 0;

        public int CompareTo(VersionNumber other) => other == null ? 1 : Major != other.Major ? Major.CompareTo(other.Major) : Minor.CompareTo(other.Minor);

        public override string ToString() => Major + "." + Minor;
    }
}
