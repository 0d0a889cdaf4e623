/*
 * Converts Revit and Advance Steel values to and from compact byte streams, and gives Revit-side
 * helpers for the linked Advance Steel model. Each SaveTo extension appends fixed-size fields in
 * the machine's byte order to a MemoryStream. The matching Deserialize method reads the same
 * fields back from a byte array, moving a shared offset passed by ref, so writer and reader must
 * agree exactly on field order and sizes. The remaining methods read and hash model files, walk
 * Advance Steel driver and owner chains to find a subelement's host, wrap Revit transactions, and
 * collect steel assembly references. They go through the per-document attachments of
 * SteelModelManager.Instance and its RevitLink, which maps between Revit element ids and Advance
 * Steel handles and guids.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Runtime.InteropServices;


using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Core;
using Autodesk.AdvanceSteel.Connection;
using Autodesk.AdvanceSteel.DocumentManagement;
using Document = Autodesk.Revit.DB.Document;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.StructuralAnalysis;

using static Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement;
using static Autodesk.AdvanceSteel.ConstructionTypes.UserAutoConstructionObject;
using static Autodesk.AdvanceSteel.ConstructionTypes.AutoConstructionObject;
using static Autodesk.AdvanceSteel.ConstructionTypes.ConstructionElement;
using static Autodesk.AdvanceSteel.Geometry.VertexInfo;


using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using ASOPEN = Autodesk.AdvanceSteel.CADAccess.SolidManager;
using ASConstructionTypes = Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.ConstructionTypes;

using Autodesk.Revit.DB.Steel;
using Autodesk.SteelConnectionsDB.Tasks;

namespace Autodesk.SteelConnectionsDB.Utils
{
    /// <summary>
    /// Stateless helpers used as extension methods and static utilities, apart from the single
    /// shared flag below.
    /// </summary>
    static internal class SteelModelUtilities
    {
        /// <summary>
        /// Process-wide switch that starts off and is shared by every caller in the app domain;
        /// nothing in this class reads or changes it.
        /// </summary>
        internal static bool IsAsyncChangesPropagationEnabled = false;
        //true identical - false not identical
        internal static bool AreHashesIdentical(IList<int> hash1, IList<int> hash2)
        {
            // Returns false unless both lists are non-null and of equal length, so two null lists
            // also count as different. The check compares position by position, so order matters:
            // [1,2] and [2,1] differ, while [5,7] and [5,7] match. The loop stops at the first
            // mismatch.
            bool bRetVal = false;

            if (hash1 != null && hash2 != null)
            {
                var hash1Count = hash1.Count;
                if (hash1Count == hash2.Count)
                {
                    bRetVal = true;
                    for (int idx = 0; idx < hash1Count; ++idx)
                    {
                        if (hash1[idx] != hash2[idx])
                        {
                            bRetVal = false;
                            break;
                        }
                    }
                }
            }

            return bRetVal;
        }
        /// <summary>
        /// Writes the three basis vectors and then the origin, 24 bytes each, 96 bytes in all;
        /// DeserializeTrf reads them back in this same order.
        /// </summary>
        internal static void SaveTo(this Transform transform, MemoryStream ms)
        {
            XYZ rvtBsX = transform.BasisX;
            XYZ rvtBsY = transform.BasisY;
            XYZ rvtBsZ = transform.BasisZ;
            XYZ rvOrigin = transform.Origin;

            rvtBsX.SaveTo(ms);
            rvtBsY.SaveTo(ms);
            rvtBsZ.SaveTo(ms);
            rvOrigin.SaveTo(ms);
        }

        /// <summary>
        /// Each coordinate is written as an 8-byte double through BitConverter, giving 24 bytes per
        /// point in the machine's byte order.
        /// </summary>
        internal static void SaveTo(this XYZ rvtPnt, System.IO.MemoryStream ms)
        {
            ms.Write(BitConverter.GetBytes(rvtPnt.X), 0, 8);
            ms.Write(BitConverter.GetBytes(rvtPnt.Y), 0, 8);
            ms.Write(BitConverter.GetBytes(rvtPnt.Z), 0, 8);
        }

        /// <summary>
        /// Same 24-byte layout as the Revit XYZ writer, so DeserializePoint3d can read either.
        /// </summary>
        internal static void SaveTo(this Point3d asPnt, System.IO.MemoryStream ms)
        {
            ms.Write(BitConverter.GetBytes(asPnt.x), 0, 8);
            ms.Write(BitConverter.GetBytes(asPnt.y), 0, 8);
            ms.Write(BitConverter.GetBytes(asPnt.z), 0, 8);
        }

        /// <summary>
        /// Vector layout matches points exactly: x, y, z as three 8-byte doubles.
        /// </summary>
        internal static void SaveTo(this Vector3d asVector, System.IO.MemoryStream ms)
        {
            ms.Write(BitConverter.GetBytes(asVector.x), 0, 8);
            ms.Write(BitConverter.GetBytes(asVector.y), 0, 8);
            ms.Write(BitConverter.GetBytes(asVector.z), 0, 8);
        }

        /// <summary>
        /// Layout is a 4-byte vertex count, then for each vertex its 24-byte point and a 4-byte
        /// VertexInfoType tag. Only a BordesBulgeCenter tag is followed by a 56-byte VertexInfo
        /// block. For example, two vertices where the second is a bulge take 4 + 28 + (28 + 56) =
        /// 116 bytes.
        /// </summary>
        internal static void SaveTo(this Polyline3d poly, System.IO.MemoryStream ms)
        {
            int nVertexCount = poly.VertexCount;
            ms.Write(BitConverter.GetBytes(nVertexCount), 0, 4);
            for (int idx = 0; idx < nVertexCount; ++idx)
            {
                Point3d pnt = null;
                poly.GetVertexAt(idx, out pnt);
                VertexInfo vInfo = null;
                poly.GetVertexInfoAt(idx, out vInfo);
                // A vertex without info is tagged Invalid, so the reader adds no bulge data for
                // it.
                var eType = VertexInfoType.Invalid;
                if (vInfo != null)
                {
                    eType = vInfo.Type;
                }
                if (pnt != null)
                {
                    pnt.SaveTo(ms);
                    ms.Write(BitConverter.GetBytes((int)eType), 0, 4);
                    if (eType == VertexInfoType.BordesBulgeCenter)
                    {
                        vInfo.SaveTo(ms);
                    }
                }
            }
        }
        /// <summary>
        /// Writes an 8-byte radius, then the 24-byte center and the 24-byte normal, 56 bytes in
        /// all, matching DeserializeVertexInfo.
        /// </summary>
        internal static void SaveTo(this VertexInfo vInfo, System.IO.MemoryStream ms)
        {
            ms.Write(BitConverter.GetBytes(vInfo.Radius), 0, 8);
            vInfo.Center.SaveTo(ms);
            vInfo.Normal.SaveTo(ms);
        }

        /// <summary>
        /// Each value starts with a 4-byte eDataType tag that tells DeserializeParamValue how many
        /// bytes follow. Integers take 4 bytes and doubles 8. Element ids take the 8-byte id value.
        /// Strings take a 4-byte byte count followed by UTF-16 bytes.
        /// </summary>
        internal static void SaveTo(this ParameterValue value, MemoryStream ms)
        {
            if (value is IntegerParameterValue)
            {
                IntegerParameterValue intVal = value as IntegerParameterValue;
                ms.Write(BitConverter.GetBytes((int)eDataType.kInteger), 0, 4);
                ms.Write(BitConverter.GetBytes(intVal.Value), 0, 4);
            }
            else if (value is DoubleParameterValue)
            {
                DoubleParameterValue dblVal = value as DoubleParameterValue;
                ms.Write(BitConverter.GetBytes((int)eDataType.kDouble), 0, 4);
                ms.Write(BitConverter.GetBytes(dblVal.Value), 0, 8);
            }
            else if (value is ElementIdParameterValue)
            {
                ElementIdParameterValue elementIdVal = value as ElementIdParameterValue;
                ms.Write(BitConverter.GetBytes((int)eDataType.kElementId), 0, 4);
                ms.Write(BitConverter.GetBytes(elementIdVal.Value.Value), 0, 8);
            }
            else if (value is StringParameterValue)
            {
                StringParameterValue strVal = value as StringParameterValue;
                ms.Write(BitConverter.GetBytes((int)eDataType.kString), 0, 4);
                // The length prefix counts bytes, not characters: "AB" encodes to 4 bytes, so 4 is
                // written before them.
                var byValue = Encoding.Unicode.GetBytes(strVal.Value);
                int nCount = byValue.Count();
                ms.Write(BitConverter.GetBytes(nCount), 0, 4);
                ms.Write(byValue, 0, nCount);
            }
            else
            {
                // Any other subclass writes nothing at all, not even a tag.
                SCAssert.Assert(false, "SaveTo paramValue: Unexpected param value");
            }
        }
        /// <summary>
        /// Layout is a 4-byte byte count and the UTF-16 load case name, then the F and M vectors
        /// (24 bytes each), then six 8-byte doubles. That comes to 96 bytes plus the name; an empty
        /// name gives 4 + 0 + 96 = 100 bytes. DeserializeEffort reads the same sequence.
        /// </summary>
        internal static void SaveTo(this Effort effort, MemoryStream ms)
        {
            var byLoadCaseName = Encoding.Unicode.GetBytes(effort.LoadCaseName);
            int nCount = byLoadCaseName.Count();
            ms.Write(BitConverter.GetBytes(nCount), 0, 4);
            ms.Write(byLoadCaseName, 0, nCount);
            effort.F.SaveTo(ms);
            effort.M.SaveTo(ms);
            ms.Write(BitConverter.GetBytes(effort.Fx), 0, 8);
            ms.Write(BitConverter.GetBytes(effort.Fy), 0, 8);
            ms.Write(BitConverter.GetBytes(effort.Fz), 0, 8);
            ms.Write(BitConverter.GetBytes(effort.Mx), 0, 8);
            ms.Write(BitConverter.GetBytes(effort.My), 0, 8);
            ms.Write(BitConverter.GetBytes(effort.Mz), 0, 8);
        }

        /// <summary>
        /// Writes a 4-byte array length followed by each effort in index order, mirrored by
        /// DeserializeEfforts.
        /// </summary>
        internal static void SaveTo(this Effort[] efforts, MemoryStream ms)
        {
            ms.Write(BitConverter.GetBytes(efforts.Length), 0, 4);

            for(int idx = 0; idx < efforts.Length; idx++)
            {
                efforts[idx].SaveTo(ms);
            }
        }
        /// <summary>
        /// Writes the version, the item count, then per item its UTF-16 key with a byte-length
        /// prefix, a type tag and the value. Only int, double and string items are counted and
        /// written; an item of any other type is left out entirely.
        /// </summary>
        internal static void SaveTo(this ASConstructionTypes.IFiler filer, MemoryStream ms)
        {
            //get version
            var nVersion = filer.ReadVersion();
            // The version is written first so DeserializeFiler can restore it before reading any
            // items.
            ms.Write(BitConverter.GetBytes(nVersion), 0, 4);

            //get data items
            var nItemCount = 0;
            var items = filer.GetItems();
            if (items != null)
                nItemCount = items.Count(i => IsSupportedFilerValue(i.Value));
            // The count is taken with the same IsSupportedFilerValue test as the write loop, so
            // the written count equals the number of items that follow.
            ms.Write(BitConverter.GetBytes(nItemCount), 0, 4);
            if (nItemCount > 0)
            {
                //save each item
                foreach (var item in items)
                {
                    // Skipping here keeps the loop in step with the count written above.
                    if (!IsSupportedFilerValue(item.Value))
                        continue;
                    // Key bytes are prefixed with their UTF-16 byte count, like strings elsewhere
                    // in this format.
                    var byteEntryString = Encoding.Unicode.GetBytes(item.Key);
                    int count = byteEntryString.Count();
                    ms.Write(BitConverter.GetBytes(count), 0, 4);
                    ms.Write(byteEntryString, 0, count);

                    //save entry data
                    var itemType = item.Value.GetType();
                    // Dispatch uses the exact runtime type, so a boxed int is tagged kInteger and
                    // a boxed double kDouble; the tag values come from eDataType.
                    if (itemType == typeof(int))
                    {
                        ms.Write(BitConverter.GetBytes((int)eDataType.kInteger), 0, 4);
                        ms.Write(BitConverter.GetBytes((int)item.Value), 0, 4);
                    }
                    else if (itemType == typeof(double))
                    {
                        ms.Write(BitConverter.GetBytes((int)eDataType.kDouble), 0, 4);
                        ms.Write(BitConverter.GetBytes((double)item.Value), 0, 8);
                    }
                    else if (itemType == typeof(string))
                    {
                        ms.Write(BitConverter.GetBytes((int)eDataType.kString), 0, 4);
                        var byteEntryValue = Encoding.Unicode.GetBytes((string)item.Value);
                        count = byteEntryValue.Count();
                        ms.Write(BitConverter.GetBytes(count), 0, 4);
                        ms.Write(byteEntryValue, 0, count);
                    }
                }

            }
        }
        /// <summary>
        /// Exact type comparison: int, double and string pass, while other types, including other
        /// numeric types, do not.
        /// </summary>
        private static bool IsSupportedFilerValue(object value)
        {
            var valueType = value.GetType();
            return valueType == typeof(int) || valueType == typeof(double) || valueType == typeof(string);
        }
        /// <summary>
        /// Reverses the filer SaveTo layout: version, item count, then for each item its key, a
        /// type tag and the value. Each entry is written into a new Filer. On return nIdx points
        /// just past the last item consumed.
        /// </summary>
        internal static ASConstructionTypes.IFiler DeserializeFiler(byte[] buff, ref int nIdx)
        {
            var filer = new ASConstructionTypes.Filer();

            //read version
            var nVersion = BitConverter.ToInt32(buff, nIdx);
            filer.WriteVersion(nVersion);
            nIdx += 4;

            //item count
            int nCount = BitConverter.ToInt32(buff, nIdx);
            nIdx += 4;
            for (int idx = 0; idx < nCount; idx++)
            {
                //read entry name
                int nEntryCount = BitConverter.ToInt32(buff, nIdx);
                nIdx += 4;
                // The length read just before is a byte count, so the key decodes from exactly
                // that many bytes and the offset moves by the same amount.
                var entry = Encoding.Unicode.GetString(buff, nIdx, nEntryCount);
                nIdx += nEntryCount;

                //read entry type
                eDataType entryType = (eDataType)BitConverter.ToInt32(buff, nIdx);
                nIdx += 4;

                // The tag decides how many value bytes to read: 4 for an integer, 8 for a double,
                // or a byte-count prefix plus UTF-16 bytes for a string.
                switch (entryType)
                {
                    case eDataType.kInteger:
                        {
                            var entryValue = BitConverter.ToInt32(buff, nIdx);
                            nIdx += 4;
                            filer.WriteItem(entryValue, entry);
                            break;
                        }
                    case eDataType.kDouble:
                        {
                            var entryValue = BitConverter.ToDouble(buff, nIdx);
                            nIdx += 8;
                            filer.WriteItem(entryValue, entry);
                            break;
                        }
                    case eDataType.kString:
                        {
                            //get entry string
                            nEntryCount = BitConverter.ToInt32(buff, nIdx);
                            nIdx += 4;
                            var entryValue = Encoding.Unicode.GetString(buff, nIdx, nEntryCount);
                            nIdx += nEntryCount;
                            filer.WriteItem(entryValue, entry);
                            break;
                        }
                    // Any other tag adds no item, and the loop moves on to the next index.
                    default:
                        continue;
                }
            }

            return filer;
        }
        /// <summary>
        /// Reads a 4-byte count and then that many efforts, each through DeserializeEffort, which
        /// moves the shared offset forward.
        /// </summary>
        internal static Effort[] DeserializeEfforts(byte[] buff, ref int nIdx)
        {
            int nResults = BitConverter.ToInt32(buff, nIdx);
            nIdx += 4;
            Effort[] retVal = new Effort[nResults];

            for(int idx = 0; idx < nResults; idx ++)
            {
                retVal[idx] = DeserializeEffort(buff, ref nIdx);
            }

            return retVal;
        }
        /// <summary>
        /// Field order must match SaveTo(Effort): name length and name, vectors F and M, then Fx,
        /// Fy, Fz, Mx, My and Mz.
        /// </summary>
        internal static Effort DeserializeEffort(byte[] buff, ref int nIdx)
        {
            Effort retVal = new Effort();

            int nLoadCaseCount = BitConverter.ToInt32(buff, nIdx);
            nIdx += 4;
            retVal.LoadCaseName = Encoding.Unicode.GetString(buff, nIdx, nLoadCaseCount);
            nIdx += nLoadCaseCount;

            retVal.F = DeserializeVector3d(buff, ref nIdx);
            retVal.M = DeserializeVector3d(buff, ref nIdx);
            retVal.Fx = BitConverter.ToDouble(buff, nIdx);
            nIdx += 8;
            retVal.Fy = BitConverter.ToDouble(buff, nIdx);
            nIdx += 8;
            retVal.Fz = BitConverter.ToDouble(buff, nIdx);
            nIdx += 8;
            retVal.Mx = BitConverter.ToDouble(buff, nIdx);
            nIdx += 8;
            retVal.My = BitConverter.ToDouble(buff, nIdx);
            nIdx += 8;
            retVal.Mz = BitConverter.ToDouble(buff, nIdx);
            nIdx += 8;

            return retVal;
        }
        /// <summary>
        /// The tag is read first, and it sets both the concrete ParameterValue subclass and how far
        /// the offset moves.
        /// </summary>
        internal static ParameterValue DeserializeParamValue(byte[] buff, ref int nIdx)
        {
            ParameterValue value = null;
            var type = (eDataType)(BitConverter.ToInt32(buff, nIdx));
            nIdx += 4;
            // A tag outside the four known kinds returns null, and the offset has moved past the
            // 4-byte tag only.
            switch (type)
            {
                case eDataType.kInteger:
                    value = new IntegerParameterValue();
                    (value as IntegerParameterValue).Value = BitConverter.ToInt32(buff, nIdx);
                    nIdx += 4;
                    break;
                case eDataType.kDouble:
                    value = new DoubleParameterValue();
                    (value as DoubleParameterValue).Value = BitConverter.ToDouble(buff, nIdx);
                    nIdx += 8;
                    break;
                case eDataType.kElementId:
                    value = new ElementIdParameterValue();
                    (value as ElementIdParameterValue).Value = new ElementId(BitConverter.ToInt64(buff, nIdx));
                    nIdx += 8;
                    break;
                case eDataType.kString:
                    value = new StringParameterValue();
                    var nCount = BitConverter.ToInt32(buff, nIdx);
                    nIdx += 4;
                    (value as StringParameterValue).Value = Encoding.Unicode.GetString(buff, nIdx, nCount);
                    nIdx += nCount;
                    break;
            }

            return value;
        }

        /// <summary>
        /// Reads three 8-byte doubles, moving the offset by 24 in all, and builds the XYZ from
        /// them.
        /// </summary>
        internal static XYZ DeserializeXYZ(byte[] buff, ref int nIdx)
        {
            XYZ retVal = new XYZ();
            double x = BitConverter.ToDouble(buff, nIdx);
            nIdx += 8;
            double y = BitConverter.ToDouble(buff, nIdx);
            nIdx += 8;
            double z = BitConverter.ToDouble(buff, nIdx);
            nIdx += 8;

            retVal = new XYZ(x, y, z);
            return retVal;
        }

        /// <summary>
        /// Same 24-byte layout as XYZ, returned as an Advance Steel point.
        /// </summary>
        internal static Point3d DeserializePoint3d(byte[] buff, ref int nIdx)
        {
            double x = BitConverter.ToDouble(buff, nIdx);
            nIdx += 8;
            double y = BitConverter.ToDouble(buff, nIdx);
            nIdx += 8;
            double z = BitConverter.ToDouble(buff, nIdx);
            nIdx += 8;

            return new Point3d(x, y, z);
        }
        /// <summary>
        /// Same 24-byte layout, returned as an Advance Steel vector.
        /// </summary>
        internal static Vector3d DeserializeVector3d(byte[] buff, ref int nIdx)
        {
            double x = BitConverter.ToDouble(buff, nIdx);
            nIdx += 8;
            double y = BitConverter.ToDouble(buff, nIdx);
            nIdx += 8;
            double z = BitConverter.ToDouble(buff, nIdx);
            nIdx += 8;

            return new Vector3d(x, y, z);
        }

        /// <summary>
        /// Mirrors SaveTo(Polyline3d): for each of the counted vertices it reads a point and a
        /// 4-byte type tag, plus a 56-byte VertexInfo only when the tag is BordesBulgeCenter.
        /// </summary>
        internal static Polyline3d DeserializePolyline3d(byte[] buff, ref int nIdx)
        {
            Polyline3d retVal = new Polyline3d();
            int nCount = BitConverter.ToInt32(buff, nIdx);
            nIdx += 4;

            for (int idx = 0; idx < nCount; ++idx)
            {
                var pnt = DeserializePoint3d(buff, ref nIdx);
                var eType = (VertexInfoType)BitConverter.ToInt32(buff, nIdx);
                nIdx += 4;

                // Vertices without bulge data are appended with VertexInfo.kNone.
                VertexInfo vInfo = VertexInfo.kNone;
                if (eType == VertexInfoType.BordesBulgeCenter)
                {
                    vInfo = DeserializeVertexInfo(buff, ref nIdx);
                }

                // Vertices are appended in stored order, and Reinitialize runs once after all of
                // them are added.
                retVal.Append(pnt, vInfo, false);
            }
            retVal.Reinitialize();
            return retVal;
        }

        /// <summary>
        /// Reads the 8-byte radius, then the center point and the normal vector, 56 bytes in all.
        /// </summary>
        internal static VertexInfo DeserializeVertexInfo(byte[] buff, ref int nIdx)
        {
            double r = BitConverter.ToDouble(buff, nIdx);
            nIdx += 8;
            var ptCenter = SteelModelUtilities.DeserializePoint3d(buff, ref nIdx);
            var vNormal = SteelModelUtilities.DeserializeVector3d(buff, ref nIdx);
            return new VertexInfo(r, ptCenter, vNormal);
        }

        /// <summary>
        /// Reads the four 24-byte XYZ blocks in the order SaveTo(Transform) wrote them: BasisX,
        /// BasisY, BasisZ, then Origin.
        /// </summary>
        internal static Transform DeserializeTrf(byte[] buff, ref int nIdx)
        {
            Transform retVal = new Transform();
            retVal.BasisX = DeserializeXYZ(buff, ref nIdx);
            retVal.BasisY = DeserializeXYZ(buff, ref nIdx);
            retVal.BasisZ = DeserializeXYZ(buff, ref nIdx);
            retVal.Origin = DeserializeXYZ(buff, ref nIdx);
            return retVal;
        }

        /// <summary>
        /// A safe cast that returns null both for a null object and for an object that is not a T.
        /// </summary>
        internal static T To<T>(this object o) where T : class
        {
            return (o != null && o is T) ? o as T : null;
        }

        /// <summary>
        /// A null MethodInfo gives an empty list. Only attributes declared directly on the method
        /// are returned, because inherit is false.
        /// </summary>
        internal static IList<T> GetAttributeOf<T>(this MethodInfo info)
          where T : System.Attribute
        {
            if (info == null) return new List<T>();

            List<T> retVal = new List<T>();

            var arr = info.GetCustomAttributes(typeof(T), false);

            foreach (var obj in arr)
            {
                // Each attribute object is filtered through To<T>, so only T instances reach the
                // list.
                T attr = obj.To<T>();
                if(attr != null)
                    retVal.Add(attr);
            }

            return retVal;
        }
        /// <summary>
        /// Writes the whole buffer to the given path and returns true on success. FileMode.Create
        /// replaces any existing file. A null buffer, or any exception, returns false after an
        /// assert.
        /// </summary>
        internal static bool RestoreModelFromData(byte[] buff, string strFullPath)
        {
            bool bRetVal = false;
            if (buff != null)
            {
                try
                {
                    // The bytes go straight to the FileStream, which is flushed and then closed.
                    FileStream fsExtData = new FileStream(strFullPath, FileMode.Create, FileAccess.Write);
                    BinaryWriter bw = new BinaryWriter(fsExtData);
                    fsExtData.Write(buff, 0, buff.Length);
                    fsExtData.Flush();
                    fsExtData.Close();
                    bw.Close();
                    bRetVal = true;
                }
                catch (Exception ex)
                {
                    bRetVal = false;
                    SCAssert.Assert(false, "Failed to restore attachment", ex);
                }
            }
            else
            {
                SCAssert.Assert(false, "Failed to restore attachment");
            }

            return bRetVal;
        }

        /// <summary>
        /// Reads the whole file into buff and sets dataHash to its SHA-256. Both outputs start as
        /// null and an empty string, so they keep those values on any failure. The return value is
        /// true only when the read and hash succeed.
        /// </summary>
        internal static bool GetModelDataFromFile(string strFullFilePath, out byte[] buff, out string dataHash)
        {
            bool bRetVal = false;
            buff = null;
            dataHash = string.Empty;
            if (!string.IsNullOrWhiteSpace(strFullFilePath))
            {
                try
                {
                    FileStream fsExtData = new FileStream(strFullFilePath, FileMode.Open, FileAccess.Read);
                    BinaryReader br = new BinaryReader(fsExtData);
                    // The file length decides how many bytes are requested from the reader.
                    long numBytes = new FileInfo(strFullFilePath).Length;
                    buff = br.ReadBytes((int)numBytes);
                    fsExtData.Close();
                    br.Close();

                    if (buff != null)
                    {
                        using (var sha256 = SHA256.Create())
                        {
                            var hash = sha256.ComputeHash(buff);
                            // The 32-byte digest becomes 64 lowercase hex characters with the
                            // dashes removed, the same format GetLocalFileHash returns, so the two
                            // can be compared directly.
                            dataHash = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                            SCAssert.Assert(!string.IsNullOrEmpty(dataHash), string.Format("Invalid hash for file content {0}.", strFullFilePath));
                            bRetVal = true;
                        }
                    }
                    else
                    {
                        SCAssert.Assert(false, string.Format("Empty content in file {0}.", strFullFilePath));
                    }
                }
                catch (Exception ex)
                {
                    SCAssert.Assert(false, "Failed to read binary data from the file", ex);
                }
            }
            else
            {
                SCAssert.Assert(false, "Invalid input file path");
            }

            return bRetVal;
        }

        /// <summary>
        /// Hashes the file by streaming it rather than loading it whole, and returns the same
        /// lowercase hex SHA-256 format. It returns an empty string for an empty path or when the
        /// file cannot be read.
        /// </summary>
        internal static string GetLocalFileHash(string strFileFullPath)
        {
            string strRetVal = string.Empty;
            byte[] buff = null;

            if (!string.IsNullOrEmpty(strFileFullPath))
            {
                try
                {
                    using (var sha256 = SHA256.Create())
                    {
                        // The using blocks close the file and dispose the hasher even when hashing
                        // throws.
                        using (FileStream fsExtData = File.OpenRead(strFileFullPath))
                        {
                            buff = sha256.ComputeHash(fsExtData);
                            strRetVal = BitConverter.ToString(buff).Replace("-", "").ToLowerInvariant();
                        }
                    }
                }
                catch (Exception exc)
                {
                    string strError = string.Format("Cannot compute hash for input file {0}", strFileFullPath);
                    SCAssert.Assert(false, strError, exc);
                }
            }
            else
            {
                SCAssert.Assert(false, "Invalid input file path");
            }

            return strRetVal;
        }

        /// <summary>
        /// Follows driving objects upward and returns the last driver found, or null when fo has no
        /// driver to follow. A feature object whose driver is a connection construction object
        /// jumps to that connection's first means (index 0). An auto construction driver is
        /// followed recursively. A construction element with a driving passive object is followed
        /// through that object.
        /// </summary>
        internal static FilerObject GetIndependentDriver(FilerObject fo)
        {
            FilerObject foRetVal = null;

            if (null != fo)
            {
                FeatureObject foF = fo as Autodesk.AdvanceSteel.ConstructionTypes.FeatureObject;
                if (null != foF)
                {
                    // The driving passive object decides which branch applies: a connection leads
                    // to its means, and an auto construction object is followed directly.
                    PassiveConstructionObject pCO = foF.DrivingPassiveConstructionObject;

                    ConnectionConstructionObject conn = pCO as ConnectionConstructionObject;
                    if (null != conn)
                    {
                        Autodesk.AdvanceSteel.Connection.Connection connGet = conn.GetConnection();
                        if (null != connGet)
                        {
                            // Only means index 0 is examined. If it has no further driver, that
                            // means itself is the result.
                            var mean = connGet.getMeans(0);
                            if (null != mean)
                            {
                                foRetVal = GetIndependentDriver(mean);
                                if (null == foRetVal)
                                {
                                    foRetVal = mean;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (pCO is AutoConstructionObject)
                        {
                            foRetVal = GetIndependentDriver(pCO);
                            if (null == foRetVal)
                            {
                                foRetVal = pCO;
                            }
                        }
                    }
                }
                else
                {
                    // For non-feature objects the chain continues only through construction
                    // elements that report a driving passive object.
                    if (fo is ASConstructionTypes.ConstructionElement construction && construction.HasDrivingPassiveConstructionObject)
                    {
                        var pCO = construction.DrivingPassiveConstructionObject;
                        if (null != pCO)
                        {
                            foRetVal = GetIndependentDriver(pCO);
                            if (null == foRetVal)
                            {
                                foRetVal = pCO;
                            }
                        }
                    }
                }
            }
            return foRetVal;
        }

        /// <summary>
        /// Walks owners upward and leaves the topmost one in foOwner. A user auto construction
        /// object steps to its driving passive object. A construction element steps to its
        /// independent driver, or to its driving passive object when it has none. If fo has no
        /// owner, foOwner keeps whatever value the caller passed in.
        /// </summary>
        internal static void GetSubelementOwner(FilerObject fo, ref FilerObject foOwner)
        {
            FilerObject foRetVal = null;
            if (null != fo)
            {
                if (fo is UserAutoConstructionObject userAuto)
                {
                    if (userAuto.HasDrivingPassiveConstructionObject)
                    {
                        foRetVal = userAuto.DrivingPassiveConstructionObject;
                    }
                }
                else if (fo is ASConstructionTypes.ConstructionElement constr)
                {
                    if (constr.HasDrivingPassiveConstructionObject)
                    {
                        PassiveConstructionObject pCO = constr.DrivingPassiveConstructionObject;
                        if (null != pCO)
                        {
                            foRetVal = GetIndependentDriver(pCO);
                            if (null == foRetVal)
                            {
                                foRetVal = pCO;
                            }
                        }
                    }
                }
            }

            // Each step found is stored and then searched again, so foOwner ends at the last
            // object that has no further owner.
            if (foRetVal != null)
            {
                foOwner = foRetVal;
                GetSubelementOwner(foRetVal, ref foOwner);
            }

        }

        /// <summary>
        /// Maps an Advance Steel subelement guid to the Revit id of its host. It returns
        /// InvalidElementId when the object cannot be opened or is not a subelement, and null when
        /// the document has no attachments.
        /// </summary>
        internal static ElementId GetParentForSubelement(Document doc, Guid subelementUid)
        {
            FilerObject fo = SteelModelManager.Instance.GetASObject(doc, subelementUid);
            if (fo == null)
            {
                SCAssert.Assert(false, "Can't open AS object");
                return ElementId.InvalidElementId;
            }

            Guid hostGuid;
            if (!SteelModelUtilities.IsSubelement(fo, out hostGuid))
            {
                return ElementId.InvalidElementId;
            }

            // The host guid is turned into a Revit id through the attachments' RevitLink mapping.
            var extModel = SteelModelManager.Instance.GetAttachments(doc);
            if(extModel!=null)
                return extModel.RevitLink.GetRevitId(hostGuid);

            return null;
        }

        //check if fo is an AS subelement
        internal static bool IsSubelement(FilerObject fo, out System.Guid parentUid)
        {
            // parentUid stays Guid.Empty whenever the result is false.
            bool res = false;
            parentUid = Guid.Empty;
            if (null != fo)
            {
                AutoConstructionObject auto = null;
                FeatureObject parentFO = fo as FeatureObject;
                if (null != parentFO)
                {
                    auto = parentFO.DrivingPassiveConstructionObject as AutoConstructionObject;
                }

                // A feature object not driven by an auto construction object counts as a
                // subelement of its owner, such as a feature on the member it is attached to. The
                // parent is the owner's topmost subelement owner, or the owner itself when it has
                // none.
                if (null != parentFO && null == auto)
                {
                    //for subelements -> parent is the member to which they are attached
                    FilerObject temp = parentFO.GetOwner();
                    FilerObject parent = null;
                    SteelModelUtilities.GetSubelementOwner(temp, ref parent);

                    if(null != parent)
                        parentUid = parent.GetUniqueId();
                    else
                        parentUid = temp.GetUniqueId();
                    res = true;
                }
                else
                {
                    //for automatic elements passive elements
                    FilerObject subelementDriver = null;
                    // Any other object counts as a subelement only when GetSubelementOwner finds
                    // an owner, and that owner's guid is returned.
                    SteelModelUtilities.GetSubelementOwner(fo, ref subelementDriver);
                    if (null != subelementDriver)
                    {
                        parentUid = subelementDriver.GetUniqueId();
                        res = true;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Turns an Advance Steel handle into its guid through RevitLink, then resolves it with
        /// GetRvtSubelementFromASGuid. It returns null when there are no attachments or no link.
        /// </summary>
        internal static Subelement GetRvtSubelementFromASObjHandle(Document doc, string strHandle)
        {
            Subelement retVal = null;
            var extModel = SteelModelManager.Instance.GetAttachments(doc);
            if (extModel != null)
            {
                RvtExtLink rel = extModel.RevitLink;
                if (rel != null)
                {
                    Guid subelemGuid = rel.GetExtUniqueId(strHandle);
                    retVal = SteelModelUtilities.GetRvtSubelementFromASGuid(doc, subelemGuid);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the Revit Subelement for an Advance Steel guid. It returns null for a main
        /// element, an unmapped host, a missing subelement id, or an exception.
        /// </summary>
        internal static Subelement GetRvtSubelementFromASGuid(Document doc, Guid elemUid)
        {
            Subelement retVal = null;
            var extModel = SteelModelManager.Instance.GetAttachments(doc);
            if (extModel != null)
            {
                RvtExtLink rel = extModel.RevitLink;
                if (rel != null)
                {
                    try
                    {
                        // SubelementsInfo maps a guid to its main element; getting back the same
                        // guid means the object is itself a main element, not a subelement.
                        Guid mainElemGuid = extModel.SubelementsInfo.GetMainElement(elemUid);
                        if (mainElemGuid != elemUid)
                        {
                            //this is really a subelement
                            ElementId hostId = rel.GetRevitId(mainElemGuid);
                            if (hostId != ElementId.InvalidElementId)
                            {
                                // -1 marks a guid with no Revit subelement id recorded.
                                int rvtSubelementId = extModel.SubelementsInfo.GetRvtSubelementId(elemUid);
                                if (rvtSubelementId != -1)
                                {
                                    retVal = doc.GetSubelement(hostId, rvtSubelementId);
                                }
                            }
                        }
                    }
                    catch(Exception exc)
                    {
                        SCAssert.Assert(false, "Failed to get subelement: ", exc);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Gives the connection's code-check status as the integer value of
        /// StructuralConnectionCodeCheckingStatus. A null document, an invalid or unknown id,
        /// missing attachments, or a non-connection object all return Uninitialized.
        /// </summary>
        internal static int GetASCodeCheckStatus(Document doc, ElementId connectionId)
        {
            if (null == doc || ElementId.InvalidElementId == connectionId)
            {
                return (int)StructuralConnectionCodeCheckingStatus.Uninitialized;
            }

            var element = doc.GetElement(connectionId);
            if (null == element)
            {
                return (int)StructuralConnectionCodeCheckingStatus.Uninitialized;
            }

            var retVal = StructuralConnectionCodeCheckingStatus.Uninitialized;

            var extModel = SteelModelManager.Instance.GetAttachments(doc);
            if (extModel != null)
            {
                RvtExtLink rel = extModel.RevitLink;
                // The Advance Steel object is opened by its handle inside a read-only fabrication
                // transaction scope, which ends when the using block exits.
                using (new FabricationReadOnlyTransaction(doc))
                {
                    var fo = FilerObject.GetFilerObjectByHandle(rel.GetExtHandle(connectionId));

                    if (null != fo)
                    {
                        //call AS and determine the status
                        UserAutoConstructionObject uaco = fo as UserAutoConstructionObject;
                        if (null != uaco)
                        {
                            // Only FailedCheck and SuccessCheck are mapped; any other node status
                            // stays Uninitialized.
                            if (uaco.CheckStatus == NodeStatus.FailedCheck)
                            {
                                retVal = StructuralConnectionCodeCheckingStatus.Failure;
                            }
                            else if (uaco.CheckStatus == NodeStatus.SuccessCheck)
                            {
                                retVal = StructuralConnectionCodeCheckingStatus.Success;
                            }
                        }
                    }
                }
            }

            return (int)retVal;
        }

        /// <summary>
        /// Marks the graphics of each linked Revit element as changed so Revit regenerates them.
        /// The strings are keys RevitLink maps to Revit ids, and keys that map to InvalidElementId
        /// are skipped.
        /// </summary>
        internal static void ForceGraphicsRegen(Document doc, RvtExtLink rel, HashSet<string> elems)
        {
            foreach(var elem in elems)
            {
                var elId = rel.GetRevitId(elem);
                if (ElementId.InvalidElementId != elId)
                {
                    var rvtElem = doc.GetElement(elId);

                    Autodesk.Revit.DB.Steel.SteelElementProperties steelEleProp = Autodesk.Revit.DB.Steel.SteelElementProperties.GetSteelElementProperties(rvtElem);
                    if (steelEleProp != null)
                    {
                        // An element without steel properties is only asserted and then skipped.
                        steelEleProp.SetChanged(SteelElementRegenChangeType.Graphics);
                    }
                    else
                    {
                        SCAssert.Assert(false, "AS associated object without cell?");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first usable 3D view, or null when none qualifies. Usable means valid,
        /// printable and not a template. The active view is put at the front of the list, so it
        /// wins whenever it qualifies.
        /// </summary>
        internal static View Get3dView(Document doc)
        {
            View retVal = null;

            //try to find existing 3d view
            var fec = new FilteredElementCollector(doc);
            var filter = new ElementClassFilter(typeof(View));
            fec.WherePasses(filter);
            List<Element> views = fec.ToElements() as List<Element>;

            //put active view before all others
            views.Insert(0, doc.ActiveView);

            foreach (var view in views)
            {
                View vue = view as View;
                // The type test and IsValidObject are checked before the other view properties are
                // read.
                if (null != vue && ViewType.ThreeD == vue.ViewType && vue.IsValidObject && vue.CanBePrinted && !vue.IsTemplate)
                {
                    retVal = vue;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Reports whether the document's attachment task queue holds any task. With
        /// bCheckChangeRequests set, pending Revit change requests or pending undo/redo tasks also
        /// count. A null document or missing attachments returns false.
        /// </summary>
        internal static bool IsAnyTaskInProgress(Document document, bool bCheckChangeRequests = false)
        {
            bool bRetVal = false;
            if (document == null)
                return bRetVal;

            var extModel = SteelModelManager.Instance.GetAttachments(document);
            if (extModel != null)
            {
                TasksQueue tasks = extModel.Tasks;
                if (tasks != null)
                {
                    bRetVal = tasks.Any();
                }

                // The extra checks run only when the task queue is empty, because an earlier true
                // already decides the result.
                if (!bRetVal && bCheckChangeRequests)
                {
                    //don't wait for the AS model, so this is not perfect, but assess the situation just by checking the change requests and the undo redos if any
                    bRetVal = extModel.RevitChanges.Any();
                    if (!bRetVal)
                    {
                        UndoInfo infoUndoRedo = extModel.GetUndoInfo();
                        if (null != infoUndoRedo)
                        {
                            var pendingTasks = infoUndoRedo.GetPendingTasks();
                            if (pendingTasks.Any())
                                bRetVal = true;
                        }
                    }
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Runs function in a Revit transaction and returns its result, or default(T) when it does
        /// not run or an exception occurs.
        /// </summary>
        internal static T StartAndCommit<T>(Document doc, string name, Func<T> function, IFailuresPreprocessor preprocessor = null)
        {
            T retVal = default;
            Transaction tr = null;
            try
            {
                //use Revit transaction
                if (doc.IsModifiable == false && doc.IsReadOnly == false)
                {
                    // A new transaction is opened only when the document is not already modifiable
                    // and not read-only. Inside a caller's open transaction, function runs
                    // directly and nothing is committed here.
                    tr = new Transaction(doc, name);
                    tr.Start();
                }
                // A read-only document never runs function.
                if (doc.IsModifiable && doc.IsReadOnly == false)
                {
                    retVal = function.Invoke();
                }

                // The failure preprocessor is attached only to a transaction this method started,
                // just before its commit.
                if (null != tr)
                {
                    if (null != preprocessor)
                    {
                        FailureHandlingOptions failOpt = tr.GetFailureHandlingOptions();
                        failOpt.SetFailuresPreprocessor(preprocessor);
                        tr.SetFailureHandlingOptions(failOpt);
                    }
                    tr.Commit();
                }
            }
            catch (Exception ex)
            {
                //handle Revit transaction
                if (null != tr && tr.HasStarted() == true)
                {
                    // On an exception, a transaction this method started is rolled back and
                    // disposed before the assert.
                    tr.RollBack();
                    tr.Dispose();
                }

                SCAssert.Assert(false, ex);
            }

            return retVal;
        }

        /// <summary>
        /// Finds the connection handler type registered for ruleRunName and creates it when
        /// missing. Existing types are matched by ConnectionGuid against the data's TypeId. It
        /// returns null when no connection data exists for the name.
        /// </summary>
        internal static StructuralConnectionHandlerType LoadConnType(Document doc, string ruleRunName)
        {
            StructuralConnectionHandlerType retType = null;
            var rvtConnTypeInfo = ConnectionTypesContainer.Instance.GetStructuralConnectionData(ruleRunName);
            
            if (null != rvtConnTypeInfo)
            {
                // Retrieve the CTypeInfo
                List<StructuralConnectionHandlerType> connTypes = new List<StructuralConnectionHandlerType>();
                FilteredElementCollector fec = new FilteredElementCollector(doc);
                fec.OfClass(typeof(StructuralConnectionHandlerType));
                if (fec.Count() > 0)
                {
                    connTypes = fec.Cast<StructuralConnectionHandlerType>().ToList();
                }

                // The first type whose guid matches is reused, so repeated calls do not create
                // duplicates.
                retType = connTypes.Where(x => x.ConnectionGuid.Equals(rvtConnTypeInfo.TypeId)).FirstOrDefault();

                if (null == retType)
                {
                    List<ConnectionInputPointInfo> cInputPointInfo = new List<ConnectionInputPointInfo>();
                    foreach (var inputPoint in rvtConnTypeInfo.InputPointsInfo)
                    {
                        cInputPointInfo.Add(new ConnectionInputPointInfo(inputPoint.PointSelectionText, inputPoint.InputPointRestriction.InputMemberIndex, inputPoint.InputPointRestriction.RestrictionType));
                    }
                    // The new type passes the description twice, along with the TypeId, the
                    // category from the connection data, and one input point entry per
                    // InputPointsInfo item in order.
                    retType = StructuralConnectionHandlerType.Create(doc, rvtConnTypeInfo.Description, rvtConnTypeInfo.TypeId, rvtConnTypeInfo.Description, new ElementId(rvtConnTypeInfo.GetRvtCategory()), cInputPointInfo);
                }
            }

            return retType;
        }

        /// <summary>
        /// Copies the connection's detailed parameters into its Revit type. It does nothing when
        /// the document has no attachments, and it skips the copy when the callback returns a size
        /// of zero or less.
        /// </summary>
        internal static void SaveParametersToType(Document doc, StructuralConnectionHandler connRvt)
        {
            var extModel = SteelModelManager.Instance.GetAttachments(doc);
            if (extModel == null)
            {
                return;
            }

            IntPtr paramsBuffer = IntPtr.Zero;
            // The callback fills an unmanaged buffer and returns its size in bytes, and that size
            // is passed on unchanged.
            int nBufferSize = SteelModelManager.Instance.ExtModelCallback.GetDetailedParametersBuffer(doc, connRvt.Id, out paramsBuffer);
            if (nBufferSize > 0)
            {
                StructuralConnectionHandlerType connType = doc.GetElement(connRvt.GetTypeId()) as StructuralConnectionHandlerType;
                if (connType != null)
                {
                    connType.SetDetailedParameters(paramsBuffer, nBufferSize, false);
                }
                // The buffer is freed after the copy whether or not a type was found.
                MarshalBufferManager.Free(paramsBuffer);
            }
        }

        #region Private

        /// <summary>
        /// Opens each Advance Steel id and adds the Revit reference for its unique id; ids that
        /// fail to open are skipped.
        /// </summary>
        static void GetReferencesHashSet(Document doc, IEnumerable<ObjectId> objectIds, HashSet<Reference> references)
        {
            foreach (var id in objectIds)
            {
                var fo = DatabaseManager.Open(id);
                if (null != fo)
                {
                    Reference r = SteelElementProperties.GetReference(doc, fo.GetUniqueId());
                    references.Add(r);
                }
            }
        }

        /// <summary>
        /// For each connected object that is a MainAlias, collects its main-member connected
        /// objects and adds their references. Other object kinds add nothing.
        /// </summary>
        static void GetReferencesHashSetFromMainAliases(Document doc, IEnumerable<ObjectId> connectedObjs, HashSet<Reference> referencesHashSet)
        {
            foreach (var id in connectedObjs)
            {
                var fo = DatabaseManager.Open(id);
                if (null != fo)
                {
                    MainAlias mainAlias = fo as MainAlias;
                    if (null != mainAlias)
                    {
                        IEnumerable<ObjectId> connectedObjects;
                        // kMainMember restricts the query to objects in the main-member assembly
                        // location.
                        mainAlias.GetConnectedObjects(out connectedObjects, eAssemblyLocation.kMainMember);

                        GetReferencesHashSet(doc, connectedObjects, referencesHashSet);
                    }
                }
            }
        }

        /// <summary>
        /// Adds to referencesHashSet the references of the steel assembly around the referenced
        /// object. The source depends on the kind of object: a main alias gives its own main-member
        /// objects; a weld or bolt pattern gives the main-member objects of the main aliases it
        /// connects; a connection gives those of its drivers. An unresolved reference adds nothing.
        /// </summary>
        public static void GetSteelAssemblyForReference(this Document doc, Reference reference,  HashSet<Reference> referencesHashSet)
        {
            var fo = GetFilerObjectFromReference(doc, reference);

            if (fo == null)
            {
                return;
            }

            // Only ActiveConstructionElement have secondary members.
            if ((fo is ActiveConstructionElement elem) && (fo is Autodesk.AdvanceSteel.Connection.Connection == false))
            {
                // connections don't have internal main elements
                if (elem is MainAlias mainAlias)
                {
                    // A main alias adds its connected main-member objects directly and stops.
                    IEnumerable<ObjectId> connectedObjs;
                    mainAlias.GetConnectedObjects(out connectedObjs, eAssemblyLocation.kMainMember);
                    GetReferencesHashSet(doc, connectedObjs, referencesHashSet);
                    return;
                }

                if (elem is WeldPattern weldPattern)
                {
                    // Welds outside the main-member location add nothing.
                    if (weldPattern.AssemblyLocation != eAssemblyLocation.kMainMember)
                    {
                        return;    //welds are connections so they don't know about any internal main member
                    }
                    IEnumerable<ObjectId> connectedObjs;
                    weldPattern.GetConnectedObjects(out connectedObjs, eAssemblyLocation.kMainMember);
                    GetReferencesHashSetFromMainAliases(doc, connectedObjs, referencesHashSet);
                    return;
                }

                // Bolt patterns are taken without the location check that welds get.
                if (elem is BoltPattern boltPattern)
                {
                    IEnumerable<ObjectId> connectedObjs;
                    boltPattern.GetConnectedObjects(out connectedObjs, eAssemblyLocation.kMainMember);
                    GetReferencesHashSetFromMainAliases(doc, connectedObjs, referencesHashSet);
                    return;
                }
            }

            // Connection is UserAutoConstructionObject
            if (fo is UserAutoConstructionObject userAutoConstruction)
            {
                // For a user auto construction object the drivers take the place of connected
                // objects, and each driver that is a MainAlias adds its main-member objects.
                GetReferencesHashSetFromMainAliases(doc, userAutoConstruction.Drivers, referencesHashSet);
                return;
            }
        }

        /// <summary>
        /// Returns the assembly references from GetSteelAssemblyForReference together with the one
        /// main alias of largest volume.
        /// </summary>
        public static Tuple<Reference, HashSet<Reference>> GetSteelAssemblyAndMainElementForReference(Document doc, Reference reference)
        {
            HashSet<Reference> assemblyRefs = new HashSet<Reference>();
            Reference mainRef = null;
            GetSteelAssemblyForReference(doc, reference, assemblyRefs);

            // Starting at zero means a member must have positive volume to be chosen. If none has,
            // the main reference in the tuple is null.
            double maxVolume = 0.0;

            foreach (Reference refElem in assemblyRefs)
            {
                var assemblyMember = GetFilerObjectFromReference(doc, refElem);
                if ((assemblyMember is MainAlias main) &&
                    (assemblyMember is Autodesk.AdvanceSteel.Connection.Connection == false))
                {
                    var vol = main.Volume;
                    // Strict comparison keeps the first member reached on a tie. For example,
                    // volumes 2, 5, 5 select the first member with volume 5.
                    if (vol > maxVolume)
                    {
                        mainRef = refElem;
                        maxVolume = vol;
                    }
                }
            }

            return new Tuple<Reference, HashSet<Reference>>(mainRef, assemblyRefs);
        }

        /// <summary>
        /// Collects solids from the geometry and from every nested geometry instance, recursing to
        /// any depth. A null element gives an empty list.
        /// </summary>
        internal static IEnumerable<Solid> GetSolidsFromGeometryElem(GeometryElement geometryElem)
        {
            List<Solid> retVal = new List<Solid>();

            if (geometryElem == null)
                return retVal;

            IEnumerable<Solid> objectsSolids = geometryElem.OfType<Solid>();
            if (null != objectsSolids)
            {
                foreach (Solid objectSolid in objectsSolids)
                {
                    // Solids with no faces or with zero or negative volume are dropped.
                    if (!objectSolid.Faces.IsEmpty && objectSolid.Volume > 0)
                    {
                        retVal.Add(objectSolid);
                    }
                }
            }

            IEnumerable<GeometryInstance> instances = geometryElem.OfType<GeometryInstance>();
            if (null != instances)
            {
                foreach (GeometryInstance ginst in instances)
                {
                    // Instance geometry is taken with the instance transform already applied, and
                    // each nested level is handled by the same recursion.
                    retVal.AddRange(GetSolidsFromGeometryElem(ginst.GetInstanceGeometry()));
                }
            }

            return retVal;
        }

        /// <summary>
        /// Resolves a Revit reference to its Advance Steel object. The reference gives a
        /// fabrication unique id, the current database's uid dictionary turns that id into a
        /// handle, and the handle opens the object. It returns null when there is no current
        /// Advance Steel document or database.
        /// </summary>
        internal static FilerObject GetFilerObjectFromReference(Document doc, Reference reference)
        {
            FilerObject retVal = null;
            var AsDoc = DocumentManager.GetCurrentDocument();
            if (null != AsDoc)
            {
                OpenDatabase db = AsDoc.CurrentDatabase;
                if (db != null)
                {
                    var asId = Autodesk.Revit.DB.Steel.SteelElementProperties.GetFabricationUniqueID(doc, reference);
                    string strHandle = db.getUidDictionary().GetHandle(asId);

                    retVal = FilerObject.GetFilerObjectByHandle(strHandle);
                }
            }

            return retVal;
        }
        #endregion

        /// <summary>
        /// These tag values are stored in serialized streams, so changing or reusing a number would
        /// misread data that was already saved.
        /// </summary>
        internal enum eDataType : int
        {
            kInteger = 0,
            kDouble = 1,
            kString = 2,
            kElementId = 3,
        }
    }
}
