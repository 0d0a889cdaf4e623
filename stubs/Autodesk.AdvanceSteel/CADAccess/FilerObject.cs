// Stand-in for the steel modelling library: an object of the steel model, kept by handle in its database. The steel engine is not rebuilt: an object keeps what it is given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.Modelling;

namespace Autodesk.AdvanceSteel.CADAccess
{
    [Serializable]
    public class FilerObject
    {
        [NonSerialized]
        private AutoCAD.DatabaseServices.Database m_database;
        private Guid m_uniqueId = Guid.NewGuid();

        public enum eObjectType
        {
            kPlate,
            kAnyPlate,
            kPlateObj,
            kBeam,
            kBeamObj,
            kBeamObject,
            kScrewBoltPattern,
            kBoltPattern,
            kTekaBoltPattern,
            kAssymConnPattern,
            kHilti_Pattern,
            kMeister_Pattern,
            kOverlayPattern,
            kFoundationPlatePattern,
            kAnchorBoltPattern,
            kShearStudPattern,
            kAnchorPattern,
            kConnector,
            kWeldEntity,
            kConnectionHoleFeature,
            kHolePattern,
            kSlottedHolePattern,
            kFeatureObject,
            kPlateContourNotch,
            kBeamMultiContourNotch,
            kContourCutting,
            kRetainedCutting,
            kShorteningEntity,
            kBeamShorteningFeatureObject,
            kPartCornerCut,
            kSlopedCutting,
            kUserAutoConstructionObject,
            kUserDefinedConnectionObj,
            kStructConnectionCustomObject,
            kTagConnection,
            kClassArchComp,
            kClassPart,
            kClassJointPart,
            kClassGraphicsBase,
            kClassAcDbSortentsTable,
            kClassAsDwgModel,
            kClassAnalyticalWithAttachments,
            kClassAnalyticalLine,
            kClassCameraDefinition,
            kClassBitmapCache,
            kClassPrintxyzDisplayVariable,
            kClassPrintxypoDisplayVariable,
            kClassDisplayprintDisplayVariable,
            kClassPrintprintDisplayVariable,
            kClassLayout,
            kClassViewport,
            kClassAcDbVisualStyle,
            kClassRasterImage,
            kClassComputingFilter,
            kClassRevitSketch,
            kClassConName,
            kClassEntity,
            kClassSketch,
            kClassPlaneSketch,
            kClassMarkPart,
        }

        public enum eFilletTypes
        {
            kFilletTypesFilletAsymetric,
        }

        /// <summary>Stand-in plumbing: the database that holds the object, none before it is written.</summary>
        internal AutoCAD.DatabaseServices.Database Database
        {
            get => m_database;
            set => m_database = value;
        }

        /// <summary>Stand-in plumbing: the handle as a number, 0 before the object is written.</summary>
        internal long HandleValue { get; set; }

        /// <summary>The handle, hexadecimal as the drawing writes it; empty before the object is written.</summary>
        public string Handle => HandleValue == 0 ? string.Empty : HandleValue.ToString("X", CultureInfo.InvariantCulture);

        /// <summary>Stand-in plumbing: counts the changes told to the database.</summary>
        internal int Version { get; set; }

        /// <summary>When set, erasing the object leaves what depends on it alone.</summary>
        public bool SkipEraseEnvironment { get; set; }

        public virtual eObjectType Type() => eObjectType.kClassEntity;

        /// <summary>True for the object's own type and for the kinds it belongs to.</summary>
        public bool IsKindOf(eObjectType kind) => Type() == kind || Kinds().Contains(kind);

        /// <summary>The kinds and base classes the object belongs to besides its own type.</summary>
        protected internal virtual IEnumerable<eObjectType> Kinds() => Enumerable.Empty<eObjectType>();

        public Guid GetUniqueId() => m_uniqueId;
        public void SetUniqueId(Guid uniqueId) => m_uniqueId = uniqueId;

        public ObjectId GetObjectId() => HandleValue == 0 ? ObjectId.kNull : new ObjectId(HandleValue);

        /// <summary>Adds the object to the current database, or tells the database that it changed.</summary>
        public void WriteToDb()
        {
            var database = m_database ?? DocumentManager.GetCurrentDatabase();
            if (database == null)
                throw new InvalidOperationException("No steel database is current.");
            database.Write(this);
        }

        /// <summary>Erases the object, and with it the objects that it holds.</summary>
        public virtual void DelFromDb()
        {
            if (!SkipEraseEnvironment)
                foreach (var held in HeldObjects().ToList())
                    held.DelFromDb();
            m_database?.Erase(this);
        }

        public virtual void Accept(VisitorBase visitor) { }

        /// <summary>Stand-in plumbing: the objects that go with this one when it is copied.</summary>
        internal virtual IEnumerable<FilerObject> GetRelatedObjects() => HeldObjects();

        /// <summary>Stand-in plumbing: the objects that this one holds, erased with it.</summary>
        internal virtual IEnumerable<FilerObject> HeldObjects() => Enumerable.Empty<FilerObject>();

        /// <summary>Stand-in plumbing: the objects of the given ids in this object's database.</summary>
        internal IEnumerable<FilerObject> Resolve(IEnumerable<ObjectId> ids) =>
            (ids ?? Enumerable.Empty<ObjectId>()).Select(id => (m_database ?? DocumentManager.GetCurrentDatabase())?.Find(id.Value)).Where(o => o != null);

        internal void MarkModified() => m_database?.Write(this);

        /// <summary>The object of that id in the current database; none when it holds none.</summary>
        public static FilerObject GetFilerObject(ObjectId id) => id == null ? null : DocumentManager.GetCurrentDatabase()?.Find(id.Value);

        public static FilerObject GetFilerObjectByHandle(string handle) => GetFilerObject(ObjectId.FromHandle(handle));
    }
}
