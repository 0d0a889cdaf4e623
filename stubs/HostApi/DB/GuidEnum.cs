// Stand-in for the host's API: the base of the host's Guid-valued ids; two ids are equal when their Guids are.
using System;

namespace Autodesk.Revit.DB
{
    public class GuidEnum
    {
        private readonly Autodesk.Revit.Proxy.DB.GuidEnumProxy m_proxy;

        protected GuidEnum(object proxy)
        {
            m_proxy = proxy as Autodesk.Revit.Proxy.DB.GuidEnumProxy;
        }

        public Guid Guid => m_proxy.Guid;

        public override bool Equals(object obj) => obj is GuidEnum other && other.GetType() == GetType() && other.Guid == Guid;
        public override int GetHashCode() => Guid.GetHashCode();

        protected object getProxy() => m_proxy;
    }
}
