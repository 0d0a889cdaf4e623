// Stand-in for the steel modelling library: a beam's section (its class and run name, as the profile tables name it) and its dimensions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class ProfileType : IDisposable
    {
        private readonly Dictionary<eCommonData, double> m_data = new Dictionary<eCommonData, double>();

        public enum eCommonData
        {
            kWidth,
            kHeight,
        }

        public ProfileType() : this("Unknown", "Unknown") { }

        public ProfileType(string sectionClass, string runName)
        {
            SectionClass = sectionClass;
            RunName = runName;
        }

        public string SectionClass { get; }
        public string RunName { get; }
        public string InternalName => SectionClass + "#@" + RunName;
        public bool IsDynamic { get; set; }

        public void GetSectionClass(out string runName, out string sectionClass)
        {
            runName = RunName;
            sectionClass = SectionClass;
        }

        public double GetGeometricalData(eCommonData data) => m_data.TryGetValue(data, out var value) ? value : 0.0;

        /// <summary>Stand-in plumbing: sets a dimension of the section.</summary>
        public ProfileType SetGeometricalData(eCommonData data, double value)
        {
            m_data[data] = value;
            return this;
        }

        /// <summary>Writes the section: class, run name, dynamic flag and dimensions.</summary>
        public void SaveTo(MemoryStream stream)
        {
            var writer = new BinaryWriter(stream, Encoding.UTF8);
            writer.Write(SectionClass);
            writer.Write(RunName);
            writer.Write(IsDynamic);
            writer.Write(m_data.Count);
            foreach (var item in m_data)
            {
                writer.Write((int)item.Key);
                writer.Write(item.Value);
            }
            writer.Flush();
        }

        public static ProfileType LoadFrom(MemoryStream stream, out int bytesRead)
        {
            long start = stream.Position;
            var reader = new BinaryReader(stream, Encoding.UTF8);
            var profile = new ProfileType(reader.ReadString(), reader.ReadString()) { IsDynamic = reader.ReadBoolean() };
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
                profile.m_data[(eCommonData)reader.ReadInt32()] = reader.ReadDouble();
            bytesRead = (int)(stream.Position - start);
            return profile;
        }

        public void Dispose() { }
    }
}
