// Stand-in for the steel modelling library: a part that lives in the host model; the resolver finds it there.
using System;
using Autodesk.SteelConnections.ASRvtModeler;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    [Serializable]
    public class ExternalConElement : ActiveConstructionElement
    {
        internal static ExternalElementResolverImpl Resolver { get; private set; }

        public static void RegisterExternalResolver(ExternalElementResolverImpl resolver) => Resolver = resolver;

        public override void Accept(Modelling.VisitorBase visitor) => visitor.visit_ExternalConElement(this);
    }
}
