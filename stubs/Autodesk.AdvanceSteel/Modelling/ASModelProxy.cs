// Stand-in for the steel modelling library: puts saved object states into the model of a uid dictionary: new objects are added, kept ones take the saved state.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.ExternalDb;

namespace Autodesk.AdvanceSteel.Modelling
{
    public class ASModelProxy : IDisposable
    {
        private readonly UidDictionary m_uidDictionary;

        public ASModelProxy(UidDictionary uidDictionary) { m_uidDictionary = uidDictionary; }

        public void AddNewObjects(List<FilerObjectSaveDescriptor> descriptors)
        {
            foreach (var descriptor in descriptors)
            {
                var obj = descriptor.CreateObject();
                obj.HandleValue = 0;
                m_uidDictionary.Database.Write(obj);
            }
        }

        public void UpdateObjects(List<FilerObjectSaveDescriptor> descriptors)
        {
            foreach (var descriptor in descriptors)
            {
                var kept = m_uidDictionary.Database.Objects.FirstOrDefault(o => o.GetUniqueId() == descriptor.Id);
                if (kept != null)
                    m_uidDictionary.Database.Replace(kept, descriptor.CreateObject());
            }
        }

        public void Dispose() { }
    }
}
