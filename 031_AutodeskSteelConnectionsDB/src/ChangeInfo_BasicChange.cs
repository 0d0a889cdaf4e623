using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// One change of the attached steel model, kept so that it can be saved with the document,
    /// replayed on the model (Execute) and reported to the regeneration of the model. The basic
    /// change deletes its target objects; the derived changes add their own data after the base
    /// fields.
    /// </summary>
    internal class ChangeInfo_BasicChange : IDisposable
    {
        private bool _disposed;

        internal ChangeInfo_BasicChange(SteelElementChangeType changeType)
        {
            ChangeType = changeType;
        }

        internal ChangeInfo_BasicChange(SteelElementChangeType changeType, Guid targetSteelElementId)
            : this(changeType)
        {
            TargetSteelElementIds.Add(targetSteelElementId);
        }

        internal ChangeInfo_BasicChange(SteelElementChangeType changeType, HashSet<Guid> targetSteelElementIds)
            : this(changeType)
        {
            TargetSteelElementIds.UnionWith(targetSteelElementIds);
        }

        internal SteelElementChangeType ChangeType { get; private set; }

        /// <summary>The unique ids of the steel objects the change applies to.</summary>
        internal HashSet<Guid> TargetSteelElementIds { get; } = new HashSet<Guid>();

        /// <summary>The one target of a change made on a single object.</summary>
        protected Guid TargetGuid => TargetSteelElementIds.Count > 0 ? System.Linq.Enumerable.First(TargetSteelElementIds) : Guid.Empty;

        public virtual string Description => ChangeType.ToString();

        /// <summary>Layout: a 4-byte change type, a 4-byte count, then the 16-byte target ids.</summary>
        internal virtual void SaveTo(MemoryStream ms)
        {
            ms.Write(BitConverter.GetBytes((int)ChangeType), 0, 4);
            ms.Write(BitConverter.GetBytes(TargetSteelElementIds.Count), 0, 4);
            foreach (Guid uid in TargetSteelElementIds)
                ms.Write(uid.ToByteArray(), 0, 16);
        }

        /// <summary>Reads the layout SaveTo writes and advances nIdx past it.</summary>
        internal virtual void SetFrom(byte[] buff, ref int nIdx)
        {
            ChangeType = (SteelElementChangeType)BitConverter.ToInt32(buff, nIdx);
            nIdx += 4;
            int count = BitConverter.ToInt32(buff, nIdx);
            nIdx += 4;
            TargetSteelElementIds.Clear();
            for (int i = 0; i < count; i++)
            {
                byte[] uid = new byte[16];
                Array.Copy(buff, nIdx, uid, 0, 16);
                nIdx += 16;
                TargetSteelElementIds.Add(new Guid(uid));
            }
        }

        /// <summary>Deletes the target objects from the document's steel model; false when one is missing.</summary>
        internal virtual bool Execute(Document doc)
        {
            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
            if (att == null)
                return false;
            bool allFound = true;
            foreach (Guid uid in TargetSteelElementIds)
            {
                FilerObject fo = FilerObject.GetFilerObjectByHandle(att.RevitLink.GetExtHandle(uid));
                if (fo == null)
                {
                    allFound = false;
                    continue;
                }
                fo.DelFromDb();
            }
            return allFound;
        }

        internal virtual void ReportChanges(RegenClosure rc)
        {
            rc.AddChangedItems(TargetSteelElementIds, RegenInfo.eRegenReason.kErased);
        }

        protected virtual void Dispose(bool disposing)
        {
            _disposed = true;
        }

        public void Dispose()
        {
            if (!_disposed)
                Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
