/*
 * Defines the kinds of stored model data, and an id that pairs a kind with a number so several
 * resources of one kind can be told apart. Ids order by type first and number second. They are
 * equal when both parts match, and == and != go through Equals rather than reference identity.
 */
namespace Autodesk.Revit.CloudWorksharing.ModelData.DataContracts
{
    public enum ModelDataResourceType
    {
        GlobalData,
        HistoryTable,
        ElementTable,
        ContentDocuments,
        WorksetTable,
        IncrementTable,
        Formats,
        Contents,
        Preview,
        BasicFileInfo,
        TransmissionData,
        ProjectInformation,
        ElementStream,
        PermissionsData,
        BackupElementsAndWorksetsPermissionData,
        LinkData,
        SteelIncrementStream,
        /// <summary>
        /// First and Last reuse the values of GlobalData (0) and SteelIncrementStream (16),
        /// bounding the real kinds. Invalid at -1 lies below that range.
        /// </summary>
        First = GlobalData,
        Last = SteelIncrementStream,
        Invalid = -1,
    }

    public class ModelDataResourceId
    {
        public ModelDataResourceType ResourceType { get; set; }
        public uint ResourceNumber { get; set; }

        /// <summary>
        /// Leaves ResourceType at 0, which is GlobalData, and ResourceNumber at 0.
        /// </summary>
        public ModelDataResourceId()
        {
        }

        public ModelDataResourceId(ModelDataResourceType type, uint number)
        {
            ResourceType = type;
            ResourceNumber = number;
        }

        /// <summary>
        /// Type decides the order and the number only breaks ties. For example, (ElementTable, 5)
        /// sorts before (WorksetTable, 1) because 2 &lt; 4. A null argument returns 1.
        /// </summary>
        public virtual int CompareTo(ModelDataResourceId other)
        {
            if (other == null)
                return 1;

            var cmp = ResourceType.CompareTo(other.ResourceType);

            return (cmp == 0) ? ResourceNumber.CompareTo(other.ResourceNumber) : cmp;
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, this))
                return true;

            var resId = obj as ModelDataResourceId;

            return resId != null && this.ResourceType.Equals(resId.ResourceType) && this.ResourceNumber.Equals(resId.ResourceNumber);
        }

        public override int GetHashCode()
        {
            // Example: (ElementTable, 3) hashes to 2 * 99 + 3 = 201. Different ids can collide,
            // since (GlobalData, 99) and (HistoryTable, 0) both give 99. That is allowed, because
            // equal ids always hash alike.
            return (int)ResourceType * 99 + (int)ResourceNumber;
        }

        public override string ToString()
        {
            return string.Format("ModelResourceId(type={0}, number={1})",
                ResourceType.ToString(), ResourceNumber);
        }

        /// <summary>
        /// Returns true when both are null or both are the same instance. Returns false when
        /// exactly one is null. Otherwise Equals decides.
        /// </summary>
        public static bool operator ==(ModelDataResourceId resId1, ModelDataResourceId resId2)
        {
            if (ReferenceEquals(resId1, resId2))
            {
                return true;
            }

            // The casts to object make these null checks use reference comparison instead of
            // calling this operator again.
            if ((object)resId1 == null || (object)resId2 == null)
            {
                return false;
            }

            return resId1.Equals(resId2);
        }

        public static bool operator !=(ModelDataResourceId resId1, ModelDataResourceId resId2)
        {
            return !(resId1 == resId2);
        }
    }
}
