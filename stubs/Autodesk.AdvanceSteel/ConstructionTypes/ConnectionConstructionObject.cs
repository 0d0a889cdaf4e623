// Stand-in for the steel modelling library: the joint a bolt pattern or a weld makes between the parts it connects; holds that connection.
using System;
using System.Linq;
using Autodesk.AdvanceSteel.CADLink.Database;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    [Serializable]
    public class ConnectionConstructionObject : PassiveConstructionObject
    {
        private readonly ObjectId m_connectionId;

        internal ConnectionConstructionObject(Connection.Connection connection) { m_connectionId = connection.GetObjectId(); }

        public Connection.Connection GetConnection() => Resolve(new[] { m_connectionId }).FirstOrDefault() as Connection.Connection;

        public override eObjectType Type() => eObjectType.kTagConnection;
    }
}
