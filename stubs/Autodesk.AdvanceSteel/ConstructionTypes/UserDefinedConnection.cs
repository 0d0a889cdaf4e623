// Stand-in for the steel modelling library: a custom connection template, made in a template database on its input beams and the objects it drives.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.Modelling;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    [Serializable]
    public class UserDefinedConnection : PassiveConstructionObject
    {
        public string Name { get; set; }

        public override eObjectType Type() => eObjectType.kUserDefinedConnectionObj;

        /// <summary>A template on one beam end.</summary>
        public static UserDefinedConnection CreateTemplate(OpenDatabase database, string name, Beam beam, Beam.eEnd end, List<ObjectId> drivens) =>
            Create(database, name, new[] { beam }, drivens);

        public static UserDefinedConnection CreateTemplate(OpenDatabase database, string name, Beam beam1, Beam beam2, List<ObjectId> drivens) =>
            Create(database, name, new[] { beam1, beam2 }, drivens);

        public static UserDefinedConnection CreateTemplate(OpenDatabase database, string name, Beam beam1, Beam beam2, Beam beam3, List<ObjectId> drivens) =>
            Create(database, name, new[] { beam1, beam2, beam3 }, drivens);

        private static UserDefinedConnection Create(OpenDatabase database, string name, Beam[] beams, List<ObjectId> drivens)
        {
            var template = new UserDefinedConnection { Name = name, Drivers = beams.Select(b => b.GetObjectId()).ToList() };
            database.CADDatabase.Write(template);
            foreach (var driven in template.Resolve(drivens))
                template.AddDriven(driven);
            return template;
        }
    }
}
