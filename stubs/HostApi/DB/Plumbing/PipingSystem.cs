// Stand-in for the host's API: a piping system; its network is the elements of its sections (the system's parameter "Sections").
using System.Linq;

namespace Autodesk.Revit.DB.Plumbing
{
    public class PipingSystem : MEPSystem
    {
        public PipingSystem(Document document) : base(document)
        {
        }

        public ElementSet PipingNetwork
        {
            get
            {
                var network = new ElementSet();
                for (var index = 0; index < SectionsCount; index++)
                {
                    foreach (var element in GetSectionByIndex(index).GetElementIds().Select(Document.GetElement).Where(e => e != null))
                    {
                        network.Insert(element);
                    }
                }
                return network;
            }
        }
    }
}
