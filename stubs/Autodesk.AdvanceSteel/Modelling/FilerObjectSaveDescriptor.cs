// Stand-in for the steel modelling library: the saved state of a steel object, written to and read from a stream, as the worksharing sync carries it.
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ExternalDb;

namespace Autodesk.AdvanceSteel.Modelling
{
    public class FilerObjectSaveDescriptor : IDisposable
    {
        private byte[] m_state = new byte[0];

        public FilerObjectSaveDescriptor() { }

        /// <summary>The object's state as it stands.</summary>
        public FilerObjectSaveDescriptor(FilerObject obj, UidDictionary uidDictionary)
        {
            Id = obj.GetUniqueId();
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, obj);
                m_state = stream.ToArray();
            }
        }

        public Guid Id { get; private set; }

        public int GetNumBytes() => 16 + 4 + m_state.Length;

        public void SaveTo(MemoryStream stream)
        {
            stream.Write(Id.ToByteArray(), 0, 16);
            stream.Write(BitConverter.GetBytes(m_state.Length), 0, 4);
            stream.Write(m_state, 0, m_state.Length);
        }

        /// <summary>Reads a saved state; false when the stream ends before it.</summary>
        public bool LoadFrom(MemoryStream stream, out int bytesRead)
        {
            bytesRead = 0;
            var header = new byte[20];
            if (stream.Read(header, 0, 20) < 20)
                return false;
            int length = BitConverter.ToInt32(header, 16);
            var state = new byte[length];
            if (stream.Read(state, 0, length) < length)
                return false;
            var uid = new byte[16];
            Array.Copy(header, uid, 16);
            Id = new Guid(uid);
            m_state = state;
            bytesRead = 20 + length;
            return true;
        }

        /// <summary>Stand-in plumbing: a new object in the saved state.</summary>
        internal FilerObject CreateObject()
        {
            using (var stream = new MemoryStream(m_state))
                return (FilerObject)new BinaryFormatter().Deserialize(stream);
        }

        public void Dispose() { }
    }
}
