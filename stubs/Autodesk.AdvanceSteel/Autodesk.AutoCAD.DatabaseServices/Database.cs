// Stand-in for the drawing database library: a drawing database. The steel engine is not rebuilt: here it keeps the steel model's objects by handle, copies them, and saves them to a file and reads them back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.DocumentManagement;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Database : IDisposable
    {
        private static long s_lastInternal;
        private readonly Stack<byte[]> m_undoMarks = new Stack<byte[]>();
        private SortedDictionary<long, FilerObject> m_objects = new SortedDictionary<long, FilerObject>();
        private long m_lastHandle = 0x100;
        private OpenDatabase m_openDatabase;

        public Database()
        {
            Internal = new IntPtr(++s_lastInternal);
            TransactionManager = new TransactionManager(this);
        }

        /// <summary>The native pointer that names this database while it lives.</summary>
        public IntPtr Internal { get; }
        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId => new ObjectId(new IntPtr(1), this);

        /// <summary>The steel view of this database, the one that raises its object events.</summary>
        public OpenDatabase OpenDatabase => m_openDatabase ?? (m_openDatabase = new OpenDatabase(this));
        /// <summary>Stand-in plumbing: the objects of the model, by handle.</summary>
        internal IEnumerable<FilerObject> Objects => m_objects.Values;

        internal FilerObject Find(long handle) => m_objects.TryGetValue(handle, out var obj) ? obj : null;

        /// <summary>Stand-in plumbing: adds the object with a new handle, or tells that a kept one changed.</summary>
        internal void Write(FilerObject obj)
        {
            if (obj.Database == this && m_objects.ContainsKey(obj.HandleValue))
            {
                obj.Version++;
                OpenDatabase.RaiseModified(obj);
                return;
            }
            obj.Database = this;
            obj.HandleValue = ++m_lastHandle;
            m_objects[obj.HandleValue] = obj;
            OpenDatabase.RaiseAppended(obj);
        }

        /// <summary>Stand-in plumbing: takes the object out of the model.</summary>
        internal void Erase(FilerObject obj)
        {
            if (obj.Database != this || !m_objects.Remove(obj.HandleValue))
                return;
            OpenDatabase.RaiseErased(obj);
            obj.Database = null;
        }

        /// <summary>Stand-in plumbing: the replacement takes the kept object's handle and place; tells that one object was transferred to the other.</summary>
        internal void Replace(FilerObject kept, FilerObject replacement)
        {
            replacement.Database = this;
            replacement.HandleValue = kept.HandleValue;
            replacement.Version = kept.Version + 1;
            m_objects[kept.HandleValue] = replacement;
            kept.Database = null;
            OpenDatabase.RaiseTransferred(kept, replacement);
        }

        public ObjectId GetObjectId(bool createIfNotFound, Handle handle, int identifier) =>
            m_objects.ContainsKey(handle.Value) || createIfNotFound ? new ObjectId(new IntPtr(handle.Value), this) : new ObjectId();

        /// <summary>Reads the model saved in the file; false when the file can't be read as a model.</summary>
        public bool Open(string fileName)
        {
            try
            {
                Load(File.ReadAllBytes(fileName));
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is System.Runtime.Serialization.SerializationException)
            {
                return false;
            }
        }

        public bool SaveAs(string fileName) => SaveAs(fileName, DwgVersion.AC1032);

        public bool SaveAs(string fileName, DwgVersion version)
        {
            File.WriteAllBytes(fileName, Snapshot());
            FileName = fileName;
            return true;
        }

        public void Save()
        {
            if (FileName != null)
                SaveAs(FileName);
        }

        /// <summary>The file this database was last saved to.</summary>
        public string FileName { get; private set; }

        /// <summary>A new database holding a copy of every object of this one.</summary>
        public Database Wblock()
        {
            var copy = new AdvanceSteel.CADLink.Database.Database();
            copy.Load(Snapshot());
            return copy;
        }

        /// <summary>A new database holding a copy of the given objects and of what they depend on.</summary>
        public Database Wblock(ObjectIdCollection ids, Geometry.Point3d basePoint)
        {
            var copy = new AdvanceSteel.CADLink.Database.Database();
            copy.Load(Snapshot(CloneController.GetRelatedObjects(ids.Select(id => Find(id.OldIdPtr.ToInt64())).Where(o => o != null))));
            return copy;
        }

        /// <summary>Adds a copy of the other database's objects, each with a new handle, and tells which handle each became.</summary>
        public void Insert(AdvanceSteel.CADAccess.Matrix3d transform, Database source, bool preserveSourceDatabase)
        {
            var mapping = new IdMapping();
            CloneInto(source.Objects.ToList(), source, mapping);
            OpenDatabase.RaiseInserted(mapping);
        }

        public void DeepCloneObjects(ObjectIdCollection ids, ObjectId ownerId, IdMapping mapping, bool deferTranslation) =>
            CloneInto(ids.Select(id => Find(id.OldIdPtr.ToInt64())).Where(o => o != null).ToList(), this, mapping);

        public void WblockCloneObjects(ObjectIdCollection ids, ObjectId ownerId, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation) =>
            ownerId.Database.CloneInto(ids.Select(id => Find(id.OldIdPtr.ToInt64())).Where(o => o != null).ToList(), this, mapping);

        /// <summary>Marks the start of an undo step: the model as it stands now.</summary>
        internal void MarkUndoStart() => m_undoMarks.Push(Snapshot());

        /// <summary>Puts the model back as it stood at the given number of undo marks before.</summary>
        internal bool Undo(int steps)
        {
            byte[] state = null;
            for (int i = 0; i < steps && m_undoMarks.Count > 0; i++)
                state = m_undoMarks.Pop();
            if (state == null)
                return false;
            Load(state);
            return true;
        }

        public void CloseInput(bool closeFile) { }

        public void ReleaseDatabase() => m_objects.Clear();

        public void Dispose() { }

        private void CloneInto(IList<FilerObject> objects, Database source, IdMapping mapping)
        {
            var clones = Copy(objects);
            for (int i = 0; i < objects.Count; i++)
            {
                clones[i].Database = null;
                clones[i].SetUniqueId(Guid.NewGuid());
                Write(clones[i]);
                mapping[new ObjectId(new IntPtr(objects[i].HandleValue), source)] = new IdPair(new ObjectId(new IntPtr(objects[i].HandleValue), source), new ObjectId(new IntPtr(clones[i].HandleValue), this));
            }
        }

        private static List<FilerObject> Copy(IEnumerable<FilerObject> objects)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, objects.ToList());
                stream.Position = 0;
                return (List<FilerObject>)formatter.Deserialize(stream);
            }
        }

        /// <summary>Stand-in plumbing: the model as it stands, to be put back with Restore.</summary>
        public byte[] Snapshot() => Snapshot(m_objects.Values);

        private byte[] Snapshot(IEnumerable<FilerObject> objects)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, Tuple.Create(m_lastHandle, objects.ToList()));
                return stream.ToArray();
            }
        }

        /// <summary>Stand-in plumbing: puts back the model of a snapshot.</summary>
        public void Restore(byte[] state) => Load(state);

        private void Load(byte[] state)
        {
            using (var stream = new MemoryStream(state))
            {
                var saved = (Tuple<long, List<FilerObject>>)new BinaryFormatter().Deserialize(stream);
                m_lastHandle = Math.Max(m_lastHandle, saved.Item1);
                m_objects = new SortedDictionary<long, FilerObject>();
                foreach (var obj in saved.Item2)
                {
                    obj.Database = this;
                    m_objects[obj.HandleValue] = obj;
                }
            }
        }
    }
}
