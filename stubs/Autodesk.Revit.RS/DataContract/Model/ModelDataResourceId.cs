// Stand-in for the cloud model server's client-server library: the id of one data part of a model: its kind and number.
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    /// <summary>
    /// Ids order by kind then number, null first; equality and hash use the same two fields.
    /// </summary>
    [Serializable]
    public class ModelDataResourceId : IComparable<ModelDataResourceId>
    {
        public ModelDataResourceId(ModelDataResourceType resourceType, uint resourceNumber)
        {
            ResourceType = resourceType;
            ResourceNumber = resourceNumber;
        }

        public ModelDataResourceType ResourceType { get; set; }

        public uint ResourceNumber { get; set; }

        public int CompareTo(ModelDataResourceId other)
        {
            if (other == null)
                return 1;
            int cmp = ResourceType.CompareTo(other.ResourceType);
            return cmp == 0 ? ResourceNumber.CompareTo(other.ResourceNumber) : cmp;
        }

        public override bool Equals(object obj) => obj is ModelDataResourceId id && id.ResourceType == ResourceType && id.ResourceNumber == ResourceNumber;

        public override int GetHashCode() => (int)ResourceType * 99 + (int)ResourceNumber;

        public override string ToString() => ResourceType + ":" + ResourceNumber;
    }
}
