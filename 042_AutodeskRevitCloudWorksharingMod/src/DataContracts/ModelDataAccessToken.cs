/*
 * Identifies a read or write session with the model by AccessGuid. Equality, ordering and hashing
 * all use AccessGuid alone, so CreationDate never affects a comparison. One fixed GUID marks the
 * special token meaning there are no updates to apply.
 */
using System;

namespace Autodesk.Revit.CloudWorksharing.ModelData.DataContracts
{
    public class ModelDataAccessToken
    {
        public Guid AccessGuid { get; set; }
        public Guid CreationDate { get; set; }

        public bool IsNoUpdateToken
        {
            get
            {
                return AccessGuid == _noUpdateGuid;
            }
        }

        /// <summary>
        /// A null argument sorts first, so any token compares greater than null and the method
        /// returns 1.
        /// </summary>
        public virtual int CompareTo(ModelDataAccessToken other)
        {
            if (other == null)
                return 1;
            return AccessGuid.CompareTo(other.AccessGuid);
        }

        /// <summary>
        /// Two tokens with the same AccessGuid are equal even when CreationDate differs, which
        /// matches GetHashCode hashing AccessGuid alone.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, this))
                return true;

            var token = obj as ModelDataAccessToken;
            if (token != null)
                return AccessGuid.Equals(token.AccessGuid);

            return false;
        }

        public override int GetHashCode()
        {
            return AccessGuid.GetHashCode();
        }

        // This GUID is used to identify a special token meaning no update to apply.
        private readonly static Guid _noUpdateGuid = new Guid("00000000-0000-0000-0000-000000000001");
    }
}
