// Stand-in for the host's API: an analytical surface of the energy analysis model; its values are its parameters
// (angles in radians, lengths in feet), its construction, spaces and originating element ids too.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Analysis
{
    public class EnergyAnalysisSurface : Element
    {
        public EnergyAnalysisSurface(Document document) : base(document)
        {
        }

        public string SurfaceName => LookupParameter(nameof(SurfaceName))?.AsString() ?? Name;
        public string SurfaceId => LookupParameter(nameof(SurfaceId))?.AsString() ?? Id.ToString();
        /// <summary>
        /// As with openings, an unset type reads as Air and an unknown name makes Enum.Parse throw
        /// in this stub; the host's surface takes its type, tilt and azimuth from its analysis, not
        /// from parameters that fall back to 0.
        /// </summary>
        public gbXMLSurfaceType Type => (gbXMLSurfaceType)Enum.Parse(typeof(gbXMLSurfaceType), LookupParameter(nameof(Type))?.AsString() ?? nameof(gbXMLSurfaceType.Air));
        public EnergyAnalysisSurfaceType SurfaceType => (EnergyAnalysisSurfaceType)Enum.Parse(typeof(EnergyAnalysisSurfaceType), LookupParameter(nameof(SurfaceType))?.AsString() ?? nameof(EnergyAnalysisSurfaceType.Air));
        public string OriginatingElementName => Document.GetElement(OriginatingElementId.HostElementId)?.Name ?? string.Empty;
        public LinkElementId OriginatingElementId => new LinkElementId(LookupParameter("OriginatingElement")?.AsElementId() ?? ElementId.InvalidElementId);
        public double Tilt => LookupParameter(nameof(Tilt))?.AsDouble() ?? 0.0;
        public double Azimuth => LookupParameter(nameof(Azimuth))?.AsDouble() ?? 0.0;
        public double Width => LookupParameter(nameof(Width))?.AsDouble() ?? 0.0;
        public double Height => LookupParameter(nameof(Height))?.AsDouble() ?? 0.0;

        public EnergyAnalysisConstruction GetConstruction() => Document.GetElement(LookupParameter("Construction")?.AsElementId()) as EnergyAnalysisConstruction;

        public EnergyAnalysisSpace GetAnalyticalSpace() => Document.GetElement(LookupParameter("Space")?.AsElementId()) as EnergyAnalysisSpace;

        public EnergyAnalysisSpace GetAdjacentAnalyticalSpace() => Document.GetElement(LookupParameter("AdjacentSpace")?.AsElementId()) as EnergyAnalysisSpace;

        public IList<Polyloop> GetPolyloops() => Polyloop.Parse(LookupParameter("Polyloops")?.AsString());

        /// <summary>The openings whose surface this is.</summary>
        public IList<EnergyAnalysisOpening> GetAnalyticalOpenings() => new FilteredElementCollector(Document).OfClass(typeof(EnergyAnalysisOpening))
            .Cast<EnergyAnalysisOpening>().Where(opening => opening.LookupParameter("Surface")?.AsElementId() == Id).ToList();
    }
}
