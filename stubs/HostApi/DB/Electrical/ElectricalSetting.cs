// Stand-in for the host's API: the electrical settings of a document (one element, made when first asked for).
using System.Linq;

namespace Autodesk.Revit.DB.Electrical
{
    public class ElectricalSetting : Element
    {
        public ElectricalSetting(Document document) : base(document) { }

        public static ElectricalSetting GetElectricalSettings(Document document)
        {
            if (document == null) return null;
            var setting = document.AllElements.OfType<ElectricalSetting>().FirstOrDefault();
            if (setting == null)
            {
                setting = new ElectricalSetting(document) { Name = "Electrical Settings" };
                document.AddElement(setting);
            }
            return setting;
        }
    }
}
