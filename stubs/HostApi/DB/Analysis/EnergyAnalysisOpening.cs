// Stand-in for the host's API: an analytical opening of a surface of the energy analysis model; its values are its parameters.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Analysis
{
    public class EnergyAnalysisOpening : Element
    {
        public EnergyAnalysisOpening(Document document) : base(document)
        {
        }

        public string OpeningName => LookupParameter(nameof(OpeningName))?.AsString() ?? Name;
        /// <summary>
        /// An unset type reads as Air in this stub, and a stored name outside the enumeration makes
        /// Enum.Parse throw; the host's opening gets its type from its own energy analysis.
        /// </summary>
        public gbXMLOpeningType Type => (gbXMLOpeningType)Enum.Parse(typeof(gbXMLOpeningType), LookupParameter(nameof(Type))?.AsString() ?? nameof(gbXMLOpeningType.Air));
        public EnergyAnalysisOpeningType OpeningType => (EnergyAnalysisOpeningType)Enum.Parse(typeof(EnergyAnalysisOpeningType), LookupParameter(nameof(OpeningType))?.AsString() ?? nameof(EnergyAnalysisOpeningType.Air));
        public string OriginatingElementName => Document.GetElement(OriginatingElementId.HostElementId)?.Name ?? string.Empty;
        public LinkElementId OriginatingElementId => new LinkElementId(LookupParameter("OriginatingElement")?.AsElementId() ?? ElementId.InvalidElementId);
        public double Width => LookupParameter(nameof(Width))?.AsDouble() ?? 0.0;
        public double Height => LookupParameter(nameof(Height))?.AsDouble() ?? 0.0;

        public EnergyAnalysisConstruction GetConstruction() => Document.GetElement(LookupParameter("Construction")?.AsElementId()) as EnergyAnalysisConstruction;

        public EnergyAnalysisWindowType GetWindowType() => Document.GetElement(LookupParameter("WindowType")?.AsElementId()) as EnergyAnalysisWindowType;

        public IList<Polyloop> GetPolyloops() => Polyloop.Parse(LookupParameter("Polyloops")?.AsString());
    }
}
