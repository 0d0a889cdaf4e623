// Stand-in for the host's API: the steel model data the host keeps in a document: the attached model's id, its saved data per flavour with the data's hash, the change increments and the local increment. Kept in the parameters of a data storage element named SteelModelInfo, so it is saved with the model.
using System;
using System.Runtime.InteropServices;

namespace Autodesk.Revit.DB.Steel
{
    public class SteelModelInfo
    {
        private const string StorageName = "SteelModelInfo";
        private readonly Document m_document;

        private SteelModelInfo(Document document) { m_document = document; }

        public static SteelModelInfo Instance(Document document) => document == null ? null : new SteelModelInfo(document);

        public string ExtModelId
        {
            get => Read("ExtModelId") ?? string.Empty;
            set => Write("ExtModelId", value);
        }

        public void SetExtModelData(SteelModelFlavour flavour, IntPtr data, int size, string hash)
        {
            Write("Data." + Kept(flavour), Convert.ToBase64String(Copy(data, size)));
            Write("Hash." + Kept(flavour), hash);
        }

        public bool GetExtModelDataHash(SteelModelFlavour flavour, out string hash)
        {
            hash = Read("Hash." + Kept(flavour));
            return !string.IsNullOrEmpty(hash);
        }

        public int GetExtModelDataSize(SteelModelFlavour flavour) => Bytes("Data." + Kept(flavour))?.Length ?? 0;

        public bool GetExtModelData(SteelModelFlavour flavour, IntPtr buffer, int size) => CopyOut(Bytes("Data." + Kept(flavour)), buffer, size);

        public int GetExtModelChangesIncrementsCount() => int.TryParse(Read("IncrementCount"), out var count) ? count : 0;

        public int GetExtModelChangesIncrementSize(int index) => Bytes("Increment." + index)?.Length ?? 0;

        public bool GetExtModelChangesIncrement(int index, IntPtr buffer, int size) => CopyOut(Bytes("Increment." + index), buffer, size);

        public void SetExtModelLocalChangesIncrement(Guid incrementId, IntPtr data, int size)
        {
            Write("LocalId", incrementId.ToString());
            Write("Local", Convert.ToBase64String(Copy(data, size)));
        }

        public int GetExtModelLocalChangesIncrementSize() => Bytes("Local")?.Length ?? 0;

        public bool GetExtModelLocalChangesIncrement(IntPtr buffer, int size) => CopyOut(Bytes("Local"), buffer, size);

        public void ResetLocalIncrementalChanges()
        {
            Write("LocalId", null);
            Write("Local", null);
        }

        /// <summary>Forgets the attached model: its id, data, increments and local increment.</summary>
        public void Reset(Document document)
        {
            var storage = Storage(false);
            if (storage != null)
                foreach (var key in new System.Collections.Generic.List<string>(storage.ParameterStore.Keys))
                    if (key.StartsWith(StorageName + ".", StringComparison.Ordinal))
                        storage.ParameterStore.Remove(key);
        }

        /// <summary>Stand-in plumbing: on a sync with central the local increment becomes the next change increment.</summary>
        public void CommitLocalIncrement()
        {
            var local = Read("Local");
            if (string.IsNullOrEmpty(local))
                return;
            int count = GetExtModelChangesIncrementsCount();
            Write("Increment." + count, local);
            Write("IncrementCount", (count + 1).ToString());
            ResetLocalIncrementalChanges();
        }

        /// <summary>Stand-in plumbing: on a sync with central the central model's change increments that the document has not yet synchronized are taken over.</summary>
        public void ReloadIncrements(SteelModelInfo central)
        {
            int count = central.GetExtModelChangesIncrementsCount();
            for (int i = GetExtModelChangesIncrementsCount(); i < count; ++i)
                Write("Increment." + i, central.Read("Increment." + i));
            if (count > GetExtModelChangesIncrementsCount())
                Write("IncrementCount", count.ToString());
        }

        /// <summary>The data kept for the flavour: a workset's own, else the central model's (the document is not workshared here).</summary>
        private static SteelModelFlavour Kept(SteelModelFlavour flavour) => flavour == SteelModelFlavour.Workset ? SteelModelFlavour.Workset : SteelModelFlavour.Master;

        private Element Storage(bool create)
        {
            foreach (var element in m_document.AllElements)
                if (element is Autodesk.Revit.DB.ExtensibleStorage.DataStorage && element.Name == StorageName)
                    return element;
            if (!create)
                return null;
            var storage = Autodesk.Revit.DB.ExtensibleStorage.DataStorage.Create(m_document);
            storage.Name = StorageName;
            return storage;
        }

        private string Read(string key) => Storage(false) is Element storage && storage.ParameterStore.TryGetValue(StorageName + "." + key, out var value) ? value as string : null;

        private void Write(string key, string value)
        {
            if (value == null)
                Storage(false)?.ParameterStore.Remove(StorageName + "." + key);
            else
                Storage(true).ParameterStore[StorageName + "." + key] = value;
        }

        private byte[] Bytes(string key)
        {
            var text = Read(key);
            return string.IsNullOrEmpty(text) ? null : Convert.FromBase64String(text);
        }

        private static byte[] Copy(IntPtr data, int size)
        {
            var bytes = new byte[size];
            if (size > 0)
                Marshal.Copy(data, bytes, 0, size);
            return bytes;
        }

        private static bool CopyOut(byte[] bytes, IntPtr buffer, int size)
        {
            if (bytes == null || bytes.Length > size)
                return false;
            Marshal.Copy(bytes, 0, buffer, bytes.Length);
            return true;
        }
    }
}
