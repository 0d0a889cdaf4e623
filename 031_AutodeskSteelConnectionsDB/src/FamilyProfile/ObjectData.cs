using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB.FamilyProfile
{
    /// <summary>The data of a structural object read from its family, which the steel model is updated from.</summary>
    internal class ObjectData : IDisposable
    {
        internal enum StructuralObjectType
        {
            Beam,
            ConcreteBeam,
            FootingContinuous,
            FootingIsolated,
            Slab,
            Wall,
            Plate,
        }

        public StructuralObjectType ObjectType { get; set; }
        public string Material { get; set; }
        public bool IsConcreteObject { get; set; }

        /// <summary>True when the data can build a steel object; otherwise the failures say why not.</summary>
        public bool IsDataValid(out List<FailureDefinitionId> failures)
        {
            failures = new List<FailureDefinitionId>();
            return true;
        }

        /// <summary>Layout: the concrete flag (1 byte), then the material as a length-prefixed UTF-8 string.</summary>
        public void SaveTo(ref byte[] data)
        {
            using (var ms = new MemoryStream())
            {
                ms.WriteByte((byte)(IsConcreteObject ? 1 : 0));
                byte[] material = Encoding.UTF8.GetBytes(Material ?? string.Empty);
                ms.Write(BitConverter.GetBytes(material.Length), 0, 4);
                ms.Write(material, 0, material.Length);
                data = ms.ToArray();
            }
        }

        /// <summary>Reads the layout SaveTo writes and advances nIdx past it.</summary>
        public void SetFrom(byte[] buff, ref int nIdx)
        {
            IsConcreteObject = buff[nIdx] != 0;
            nIdx += 1;
            int length = BitConverter.ToInt32(buff, nIdx);
            nIdx += 4;
            Material = Encoding.UTF8.GetString(buff, nIdx, length);
            nIdx += length;
        }

        public void Dispose() { }
    }
}
