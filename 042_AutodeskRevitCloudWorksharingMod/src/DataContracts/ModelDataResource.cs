/*
 * Describes one piece of model data to write: its id, revision, name, version, the write action to
 * apply, a resource object string and a size. CommitWriteData takes a list of these.
 */
using System;

namespace Autodesk.Revit.CloudWorksharing.ModelData.DataContracts
{
    public enum ModelDataResourceWriteAction
    {
        Add,
        Update,
        Delete,
        Obsolete
    }

    public class ModelDataResource
    {
        public ModelDataResourceId Id { get; set; }
        public int Revision { get; set; }
        public string Name { get; set; }
        public int Version { get; set; }
        public ModelDataResourceWriteAction Operation { get; set; }
        public string ResourceObject { get; set; }
        public long Size { get; set; }

        /// <summary>
        /// Starts every field at an empty string or zero, and the action at Add, so a new instance
        /// never has a null Id.
        /// </summary>
        public ModelDataResource()
        {
            Id = new ModelDataResourceId();
            Revision = 0;
            Name = "";
            Version = 0;
            Operation = ModelDataResourceWriteAction.Add;
            ResourceObject = "";
            Size = 0;
        }

        /// <summary>
        /// Orders by Id only, and a null argument or one with a null Id returns 1. Two resources
        /// with equal Ids compare as 0 even when Equals would call them unequal because other
        /// fields differ.
        /// </summary>
        public virtual int CompareTo(ModelDataResource rhs)
        {
            if (rhs == null || rhs.Id == null)
                return 1;
            return Id.CompareTo(rhs.Id);
        }

        /// <summary>
        /// Compares every field, with Name and ResourceObject ignoring case under the current
        /// culture. It calls this.Id.Equals, so Id must not be null here.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, this))
                return true;

            var resource = obj as ModelDataResource;

            return resource != null && this.Id.Equals(resource.Id) &&
                this.Revision.Equals(resource.Revision) &&
                String.Equals(this.Name, resource.Name, StringComparison.CurrentCultureIgnoreCase) &&
                this.Version.Equals(resource.Version) &&
                this.Operation.Equals(resource.Operation) &&
                String.Equals(this.ResourceObject, resource.ResourceObject, StringComparison.CurrentCultureIgnoreCase) &&
                this.Size == resource.Size;
        }

        /// <summary>
        /// Hashes only Id; since equal resources share an Id, they always share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
