// Stand-in for the host's API: a temperature rating of the document's electrical settings (a named element).
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Electrical
{
    public class TemperatureRating : Element
    {
        public TemperatureRating(Document document) : base(document) { }

        public static TemperatureRating Create(Document document) => ElectricalSettingElements.Create(document, new TemperatureRating(document), "Temperature Rating");

        public static IList<TemperatureRating> GetTemperatureRatings(Document document) => ElectricalSettingElements.All<TemperatureRating>(document);

        public static ElementId GetTemperatureRatingIdByName(Document document, string name) => ElectricalSettingElements.IdByName<TemperatureRating>(document, name);
    }
}
