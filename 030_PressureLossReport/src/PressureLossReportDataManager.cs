using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace PressureLossReport
{
    /// <summary>
    /// The report formats the user saved, per system domain, and the settings of the last report made (a record of its own,
    /// which keeps the name of the format it was made with). They are kept in one file of the user's application data.
    /// </summary>
    public class PressureLossReportDataManager
    {
        private const string LastUsedRecordName = "<last used report>";
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(PressureLossReportFormats));

        public static PressureLossReportDataManager Instance { get; } = new PressureLossReportDataManager();

        /// <summary>The file of the formats; a run or a test may point it elsewhere.</summary>
        public static string FormatsFile { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PressureLossReport", "PressureLossReportFormats.xml");

        private static string Domain => PressureLossReportHelper.instance?.Domain;

        /// <summary>The formats of the current domain, the last-used record with them when asked.</summary>
        public PressureLossReportFormats getAllFormats(bool withLastUsedReport)
        {
            var formats = new PressureLossReportFormats();
            formats.AddRange(Read().Where(f => f.Domain == Domain && (withLastUsedReport || f.Name != LastUsedRecordName)));
            return formats;
        }

        /// <summary>The format of that name; else the last-used record, when it was made with a format of that name.</summary>
        public PressureLossReportData getData(string name)
        {
            var formats = getAllFormats(true);
            return formats.FirstOrDefault(f => f.Name == name) ?? formats.FirstOrDefault(f => f.Name == LastUsedRecordName && f.FormatName == name);
        }

        public PressureLossReportData getLastUsedReportData() => getAllFormats(true).FirstOrDefault(f => f.Name == LastUsedRecordName);

        public string getLastUsedReportName() => getLastUsedReportData()?.FormatName ?? string.Empty;

        /// <summary>Saves the format under its name, in place of one of that name.</summary>
        public void save(PressureLossReportData data)
        {
            var all = Read();
            all.RemoveAll(f => f.Domain == data.Domain && f.Name == data.Name);
            all.Add(data);
            Write(all);
        }

        public void remove(string name)
        {
            var all = Read();
            all.RemoveAll(f => f.Domain == Domain && f.Name == name);
            Write(all);
        }

        /// <summary>Keeps the settings of the report just made as the last-used record, naming the format they came from.</summary>
        public void saveLastUseReport(PressureLossReportData data)
        {
            var record = Copy(data);
            record.FormatName = data.Name;
            record.Name = LastUsedRecordName;
            save(record);
        }

        private static PressureLossReportData Copy(PressureLossReportData data)
        {
            var writer = new StringWriter();
            Serializer.Serialize(writer, new PressureLossReportFormats { data });
            return ((PressureLossReportFormats)Serializer.Deserialize(new StringReader(writer.ToString())))[0];
        }

        private static PressureLossReportFormats Read()
        {
            if (!File.Exists(FormatsFile))
            {
                return new PressureLossReportFormats();
            }
            using (var reader = File.OpenRead(FormatsFile))
            {
                return (PressureLossReportFormats)Serializer.Deserialize(reader);
            }
        }

        private static void Write(PressureLossReportFormats formats)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FormatsFile));
            using (var writer = File.Create(FormatsFile))
            {
                Serializer.Serialize(writer, formats);
            }
        }
    }
}
