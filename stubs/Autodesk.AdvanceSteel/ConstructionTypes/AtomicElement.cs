// Stand-in for the steel modelling library: a part of the steel model (beam, plate, bolt pattern); keeps its features and finds what it is connected to.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    [Serializable]
    public class AtomicElement : ActiveConstructionElement
    {
        private readonly List<ObjectId> m_features = new List<ObjectId>();

        public enum eAssemblyLocation
        {
            kMainMember,
        }

        public string Material { get; set; }
        public string Coating { get; set; }

        /// <summary>Adds the feature (a cut, a notch, a hole) to the part, writing it to the database when it is new.</summary>
        public void AddFeature(FeatureObject feature)
        {
            feature.Owner = this;
            if (feature.HandleValue == 0)
                feature.WriteToDb();
            if (!m_features.Contains(feature.GetObjectId()))
                m_features.Add(feature.GetObjectId());
            MarkModified();
        }

        /// <summary>Takes the feature off the part and erases it.</summary>
        public void DelFeature(FeatureObject feature)
        {
            m_features.Remove(feature.GetObjectId());
            feature.DelFromDb();
            MarkModified();
        }

        public IEnumerable<ObjectId> GetFeatures() => GetFeatures(true);

        /// <summary>The part's features; without the joints' features when asked so.</summary>
        public IEnumerable<ObjectId> GetFeatures(bool includeDrivenByJoints) =>
            Resolve(m_features).OfType<FeatureObject>().Where(f => includeDrivenByJoints || !f.HasDrivingPassiveConstructionObject).Select(f => f.GetObjectId()).ToList();

        /// <summary>The parts that the part is joined to by a bolt pattern or a weld; for a bolt pattern or weld, the parts it joins.</summary>
        public void GetConnectedElements(out IEnumerable<ObjectId> connectedElements)
        {
            var id = GetObjectId();
            if (DrivingPassiveConstructionObject is ConnectionConstructionObject means)
            {
                connectedElements = means.Drivers.ToList();
                return;
            }
            connectedElements = DrivenJoints().OfType<ConnectionConstructionObject>()
                .SelectMany(c => c.Drivers).Where(d => !d.Equals(id)).Distinct().ToList();
        }

        /// <summary>The connection whose means this part is (a bolt pattern, a weld), none for a part that joins nothing.</summary>
        public Connection.Connection GetConnection() => (DrivingPassiveConstructionObject as ConnectionConstructionObject)?.GetConnection();

        /// <summary>The part's name as the engine shows it: its kind and handle.</summary>
        public string GetName() => $"{GetType().Name} {Handle}";

        /// <summary>The engine would rebuild the connection means; the stand-in tells its database that it changed.</summary>
        public void UpdateYourselfAsConnectionMeans() => MarkModified();

        internal override IEnumerable<FilerObject> HeldObjects() => Resolve(m_features);
    }
}
