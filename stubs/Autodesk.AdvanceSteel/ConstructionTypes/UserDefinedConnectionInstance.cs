// Stand-in for the steel modelling library: a custom connection made from a template on the model's members. The engine's copying of the template's objects is not rebuilt: the instance drives what is included in it.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.Modelling;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    [Serializable]
    public class UserDefinedConnectionInstance : AutoConstructionObject
    {
        private readonly Dictionary<string, byte[]> m_xData = new Dictionary<string, byte[]>();

        public string TemplateName { get; private set; }
        public bool DeleteRuleOnDeleteDriven { get; set; } = true;

        public override eObjectType Type() => eObjectType.kStructConnectionCustomObject;

        /// <summary>A new instance of the template of the template database on the members (each with its end), written to the current database; none when the template database holds no template.</summary>
        public static UserDefinedConnectionInstance CreateFrom(OpenDatabase templateDatabase, string templateName, List<ObjectId> members, List<Beam.eEnd> ends)
        {
            if (templateDatabase == null || !templateDatabase.CADDatabase.Objects.OfType<UserDefinedConnection>().Any())
                return null;
            var instance = new UserDefinedConnectionInstance { TemplateName = templateName, Drivers = members };
            instance.WriteToDb();
            return instance;
        }

        public void IncludeObjectsInConnection(IEnumerable<ObjectId> ids)
        {
            foreach (var obj in Resolve(ids))
                AddDriven(obj);
            MarkModified();
        }

        public void ExcludeObjectsFromConnection(IEnumerable<ObjectId> ids)
        {
            var excluded = ids.ToList();
            foreach (var obj in Resolve(excluded).OfType<ConstructionElement>())
                obj.DrivingPassiveConstructionObject = null;
            Drivens = Drivens.Where(d => !excluded.Contains(d)).ToList();
            MarkModified();
        }

        public byte[] getXData(string key) => m_xData.TryGetValue(key, out var data) ? data : null;

        public void setXData(string key, byte[] data) => m_xData[key] = data;

        /// <summary>Erases the instance, and what it drives unless the rule is kept.</summary>
        public override void DelFromDb()
        {
            ShouldDeleteDrivenWhenDeleteJoint = DeleteRuleOnDeleteDriven;
            base.DelFromDb();
        }
    }
}
