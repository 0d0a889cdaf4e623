// Stand-in for the steel modelling library: a joint, driven by the objects it is made on, driving the objects it made.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.Modelling;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    [Serializable]
    public class PassiveConstructionObject : ConstructionElement
    {
        private List<ObjectId> m_drivers = new List<ObjectId>();
        private List<ObjectId> m_drivens = new List<ObjectId>();

        public IEnumerable<ObjectId> Drivers
        {
            get => m_drivers.ToList();
            set => m_drivers = (value ?? Enumerable.Empty<ObjectId>()).ToList();
        }

        public IEnumerable<ObjectId> Drivens
        {
            get => m_drivens.ToList();
            set => m_drivens = (value ?? Enumerable.Empty<ObjectId>()).ToList();
        }

        public bool ShouldDeleteDrivenWhenDeleteJoint { get; set; } = true;
        public RuleParameterSet ParameterSet { get; set; }
        public ConstructionRule Rule { get; set; }

        /// <summary>Updates the joint when the validator allows it: the engine would rebuild what it drives; the stand-in tells the database that the joint changed.</summary>
        public void Update()
        {
            var validator = ActiveConstructionElement.UpdateValidator;
            if (validator == null || Database == null || validator.isConstructionUpdateAllowed(Database.OpenDatabase, this))
                MarkModified();
        }

        internal void AddDriven(FilerObject obj)
        {
            if (obj is ConstructionElement element)
                element.DrivingPassiveConstructionObject = this;
            if (!m_drivens.Contains(obj.GetObjectId()))
                m_drivens.Add(obj.GetObjectId());
        }

        internal override IEnumerable<FilerObject> HeldObjects() => ShouldDeleteDrivenWhenDeleteJoint ? Resolve(m_drivens) : Enumerable.Empty<FilerObject>();
        internal override IEnumerable<FilerObject> GetRelatedObjects() => Resolve(m_drivens);
    }
}
