// Stand-in for the coordination-model change library: the colours and transparencies that changed and unchanged
// objects of a cloud model are drawn with. Each is read from the host's ini file, section "Lightbox" (a colour as
// "R,G,B", a transparency in percent), else its default: added green, modified orange, deleted red, unchanged grey and
// mostly transparent.
using System;
using System.Linq;
using Autodesk.Revit.DB;
using HostApplication = Autodesk.Revit.ApplicationServices.Application;

namespace Autodesk.LightboxDB
{
    public class DBConfigurationHelper
    {
        private const string Section = "Lightbox";
        private Color m_added, m_modified, m_deleted, m_unchanged;
        private double m_changedTransparency, m_unchangedTransparency;

        private DBConfigurationHelper()
        {
            Initialize();
        }

        public static DBConfigurationHelper Instance { get; } = new DBConfigurationHelper();

        public void Initialize()
        {
            m_added = ReadColor("AddedObjectsColor", new Color(0, 170, 0));
            m_modified = ReadColor("ModifiedObjectsColor", new Color(255, 160, 0));
            m_deleted = ReadColor("DeletedObjectsColor", new Color(220, 0, 0));
            m_unchanged = ReadColor("UnchangedObjectsColor", new Color(160, 160, 160));
            m_changedTransparency = ReadTransparency("ChangedObjectsTransparency", 0);
            m_unchangedTransparency = ReadTransparency("UnchangedObjectsTransparency", 80);
        }

        /// <summary>Takes the colours as the ini file holds them now.</summary>
        public void ConfigureColoringData() => Initialize();

        public Color GetAddedObjectsColorRGB() => m_added;
        public Color GetModifiedObjectsColorRGB() => m_modified;
        public Color GetDeletedObjectsColorRGB() => m_deleted;
        public Color GetUnchangedObjectsColorRGB() => m_unchanged;
        public double GetChangedObjectsTransparency() => m_changedTransparency;
        public double GetUnchangedObjectsTransparency() => m_unchangedTransparency;

        /// <summary>A value that is not three numbers of 0 to 255 keeps the default.</summary>
        private static Color ReadColor(string key, Color fallback)
        {
            var parts = HostApplication.ReadRevitIniString(Section, key).Split(',');
            var values = parts.Select(p => byte.TryParse(p.Trim(), out var v) ? (int)v : -1).ToList();
            return values.Count == 3 && values.All(v => v >= 0) ? new Color((byte)values[0], (byte)values[1], (byte)values[2]) : fallback;
        }

        private static double ReadTransparency(string key, int fallbackPercent) =>
            Math.Max(0, Math.Min(100, HostApplication.ReadRevitIniInteger(Section, key, fallbackPercent))) / 100.0;
    }
}
