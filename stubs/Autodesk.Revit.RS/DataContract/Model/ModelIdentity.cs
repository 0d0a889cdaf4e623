// Stand-in for the cloud model server's client-server library: the identity of a model on the server.
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [Serializable]
    public class ModelIdentity : IEquatable<ModelIdentity>
    {
        public static readonly ModelIdentity InvalidModelIdentity = new ModelIdentity(GUIDValue.Invalid);

        /// <summary>The one identity that every model made before identities were kept shares.</summary>
        public static readonly ModelIdentity IdentityForModelsPre2013 = new ModelIdentity(new GUIDValue(new Guid("00000000-0000-0000-0000-000000002013")));

        public ModelIdentity(GUIDValue identityGUID)
        {
            IdentityGUID = identityGUID;
        }

        public GUIDValue IdentityGUID { get; set; }

        public bool Equals(ModelIdentity other) => other != null && Equals(other.IdentityGUID, IdentityGUID);

        public override bool Equals(object obj) => Equals(obj as ModelIdentity);

        public override int GetHashCode() => IdentityGUID?.GetHashCode() ?? 0;

        public override string ToString() => IdentityGUID?.ToString();
    }
}
