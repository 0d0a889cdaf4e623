// Stand-in for the host's API: where the project stands on earth; its weather station is its parameter. The host downloads the
// station's weather file from its weather service, which can't be had: the stand-in copies it from the folder that
// WeatherFilesSource names on this machine.
using System;
using System.IO;

namespace Autodesk.Revit.DB
{
    public class SiteLocation : Element
    {
        public SiteLocation(Document document) : base(document)
        {
        }

        /// <summary>Stand-in plumbing: the folder of this machine that serves the weather files, "&lt;station&gt;.epw".</summary>
        public static string WeatherFilesSource { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Weather");

        public string GeoCoordinateSystemDefinition => LookupParameter(nameof(GeoCoordinateSystemDefinition))?.AsString() ?? string.Empty;

        /// <summary>
        /// The site of a topography link type (made on first call), with the coordinate system's name and definition the link gives.
        /// </summary>
        public static SiteLocation SaveToLinkType(Document document, ElementId linkTypeId, string coordinateSystemName, string coordinateSystemDefinition)
        {
            var site = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<SiteLocation>(document.AllElements),
                s => linkTypeId.Equals(s.LookupParameter("LinkTypeId")?.AsElementId()));
            if (site == null)
            {
                site = new SiteLocation(document) { Name = "Site of link " + linkTypeId };
                site.ParameterStore["LinkTypeId"] = linkTypeId;
                document.AddElement(site);
            }
            site.ParameterStore["GeoCoordinateSystemName"] = coordinateSystemName;
            site.ParameterStore[nameof(GeoCoordinateSystemDefinition)] = coordinateSystemDefinition;
            return site;
        }

        public string WeatherStationName => LookupParameter(nameof(WeatherStationName))?.AsString() ?? string.Empty;

        public void DownloadWeatherFile(string folder)
        {
            if (string.IsNullOrEmpty(WeatherStationName))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentsInconsistentException("The site has no weather station.");
            }
            var source = Path.Combine(WeatherFilesSource, WeatherStationName + ".epw");
            if (!File.Exists(source))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException($"The weather service has no file for {WeatherStationName}.");
            }
            File.Copy(source, Path.Combine(folder, Path.GetFileName(source)), true);
        }
    }
}
