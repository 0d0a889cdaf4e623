// Stand-in for the steel modelling library: accepts or rejects object types, by class or by base class.
using System.Collections.Generic;
using System.Linq;
using static Autodesk.AdvanceSteel.CADAccess.FilerObject;

namespace Autodesk.AdvanceSteel.CADAccess
{
    public class ClassTypeFilter
    {
        private readonly HashSet<eObjectType> m_acceptedClasses = new HashSet<eObjectType>();
        private readonly HashSet<eObjectType> m_acceptedBases = new HashSet<eObjectType>();
        private readonly HashSet<eObjectType> m_rejectedBases = new HashSet<eObjectType>();

        public void AppendAcceptedClass(eObjectType type) => m_acceptedClasses.Add(type);
        public void AppendAcceptedBaseClass(eObjectType type) => m_acceptedBases.Add(type);
        public void AppendRejectedBaseClass(eObjectType type) => m_rejectedBases.Add(type);

        /// <summary>1 when the type is accepted, 0 when it is not: a rejected base class wins.</summary>
        public int Filter(eObjectType type)
        {
            var bases = BaseClasses(type).ToList();
            if (bases.Any(m_rejectedBases.Contains))
                return 0;
            return m_acceptedClasses.Contains(type) || bases.Any(m_acceptedBases.Contains) ? 1 : 0;
        }

        /// <summary>The type and the base classes it derives from.</summary>
        internal static IEnumerable<eObjectType> BaseClasses(eObjectType type)
        {
            yield return type;
            if (type >= eObjectType.kPlate && type <= eObjectType.kSlopedCutting)
            {
                yield return eObjectType.kClassPart;
                yield return eObjectType.kClassArchComp;
            }
            else if (type >= eObjectType.kUserAutoConstructionObject && type <= eObjectType.kTagConnection)
                yield return eObjectType.kClassJointPart;
            else if (type >= eObjectType.kClassLayout && type <= eObjectType.kClassRasterImage)
                yield return eObjectType.kClassGraphicsBase;
        }
    }
}
