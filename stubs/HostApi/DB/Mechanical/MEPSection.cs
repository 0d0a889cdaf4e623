// Stand-in for the host's API: a section of a duct or pipe system (elements of one flow); its values are the sums of its
// elements' parameters "Length" (feet), "PressureDrop" and "LossCoefficient", its flow the first element's "Flow".
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Mechanical
{
    public class MEPSection
    {
        private readonly MEPSystem m_system;
        private readonly List<ElementId> m_elementIds;

        internal MEPSection(MEPSystem system, int number, List<ElementId> elementIds)
        {
            m_system = system;
            Number = number;
            m_elementIds = elementIds;
        }

        public int Number { get; }

        public double Flow => m_elementIds.Select(id => Value(id, "Flow")).FirstOrDefault(flow => flow != 0.0);

        public double TotalCurveLength => m_elementIds.Sum(GetSegmentLength);

        public double TotalPressureLoss => m_elementIds.Sum(GetPressureDrop);

        public IList<ElementId> GetElementIds() => m_elementIds.ToList();

        public double GetSegmentLength(ElementId id) => Value(id, "Length");

        public double GetPressureDrop(ElementId id) => Value(id, "PressureDrop");

        public double GetCoefficient(ElementId id) => Value(id, "LossCoefficient");

        private double Value(ElementId id, string name) => m_system.Document.GetElement(id)?.LookupParameter(name)?.AsDouble() ?? 0.0;
    }
}
