// Stand-in for the host's API: the identifier of a spec (a kind of value, such as length) or of a unit.
namespace Autodesk.Revit.DB
{
    public class ForgeTypeId
    {
        public ForgeTypeId(string typeId)
        {
            TypeId = typeId ?? string.Empty;
        }

        public bool Empty() => TypeId.Length == 0;

        public string TypeId { get; }

        public override bool Equals(object obj) => obj is ForgeTypeId other && other.TypeId == TypeId;

        public override int GetHashCode() => TypeId.GetHashCode();

        /// <summary>Whether the two ids name the same thing, whatever their versions (the text after '-').</summary>
        public bool NameEquals(ForgeTypeId other) => other != null && TypeId.Split('-')[0] == other.TypeId.Split('-')[0];

        public override string ToString() => TypeId;
    }
}
