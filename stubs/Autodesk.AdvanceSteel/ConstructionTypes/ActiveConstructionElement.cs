// Stand-in for the steel modelling library: an object that drives joints (a part, a bolt pattern, a feature); finds the joints it drives.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.Modelling;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    [Serializable]
    public class ActiveConstructionElement : ConstructionElement
    {
        private readonly Dictionary<eObjectsAttribute, int> m_attributeStatus = new Dictionary<eObjectsAttribute, int>();

        /// <summary>Asked by the joints before they update.</summary>
        public interface IConstructionUpdateValidator
        {
            bool isConstructionUpdateAllowed(OpenDatabase asdb, PassiveConstructionObject passConObj);
        }

        internal static IConstructionUpdateValidator UpdateValidator { get; private set; }

        public static void setConstructionUpdateValidator(IConstructionUpdateValidator validator) => UpdateValidator = validator;

        public int NumberOfDrivenConObj => DrivenJoints().Count;

        public PassiveConstructionObject GetDrivenConObj(int index) => DrivenJoints()[index];

        /// <summary>1 where the attribute was set on the object, 0 else.</summary>
        public int getAttributeStatus(eObjectsAttribute attribute) => m_attributeStatus.TryGetValue(attribute, out var status) ? status : 0;

        /// <summary>Stand-in plumbing: marks an attribute as set on the object.</summary>
        internal void SetAttributeStatus(eObjectsAttribute attribute, int status) => m_attributeStatus[attribute] = status;

        /// <summary>The joints of the object's database that have it among their drivers.</summary>
        internal List<PassiveConstructionObject> DrivenJoints() => JointsDrivenBy(this);

        /// <summary>Stand-in plumbing: the joints of the object's database that have it among their drivers.</summary>
        internal static List<PassiveConstructionObject> JointsDrivenBy(CADAccess.FilerObject obj)
        {
            var id = obj.GetObjectId();
            return (obj.Database?.Objects ?? Enumerable.Empty<CADAccess.FilerObject>()).OfType<PassiveConstructionObject>().Where(p => p.Drivers.Contains(id)).ToList();
        }
    }
}
