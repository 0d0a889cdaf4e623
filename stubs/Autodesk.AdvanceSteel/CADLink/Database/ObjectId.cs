// Stand-in for the steel modelling library: the id of a steel object, its handle in its database.
using System;
using System.Globalization;

namespace Autodesk.AdvanceSteel.CADLink.Database
{
    [Serializable]
    public class ObjectId : IEquatable<ObjectId>
    {
        public ObjectId() : this(IntPtr.Zero) { }

        public ObjectId(IntPtr oldId) { Value = oldId.ToInt64(); }

        internal ObjectId(long handle) { Value = handle; }

        public static ObjectId kNull => new ObjectId();

        internal long Value { get; }

        /// <summary>The handle as the drawing writes it: hexadecimal, upper case.</summary>
        public string Handle => Value.ToString("X", CultureInfo.InvariantCulture);

        public bool IsNull() => Value == 0;

        /// <summary>The id as the drawing database's object id takes it.</summary>
        public IntPtr AsOldId() => new IntPtr(Value);

        internal static ObjectId FromHandle(string handle) =>
            long.TryParse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value) ? new ObjectId(value) : kNull;

        public bool Equals(ObjectId other) => other is object && Value == other.Value;
        public override bool Equals(object obj) => Equals(obj as ObjectId);
        public override int GetHashCode() => Value.GetHashCode();
        public static bool operator ==(ObjectId left, ObjectId right) => left is null ? right is null : left.Equals(right);
        public static bool operator !=(ObjectId left, ObjectId right) => !(left == right);
        public override string ToString() => Handle;
    }
}
