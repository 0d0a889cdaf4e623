// Stand-in for the steel modelling library: a steel connection (joint) made by a rule on its input objects, with its parameters and its design data. The steel engine is not rebuilt: the joint keeps its inputs and parameters but builds no plates or bolts, and no joint design module runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.StructuralAnalysis;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    [Serializable]
    public class UserAutoConstructionObject : AutoConstructionObject, IDisposable
    {
        private readonly Dictionary<string, IFiler> m_moduleData = new Dictionary<string, IFiler>();
        private readonly Dictionary<string, List<Effort>> m_efforts = new Dictionary<string, List<Effort>>();
        private readonly List<Point3d> m_inputPoints = new List<Point3d>();
        private IFiler m_parameters = new Filer();
        private string m_reportPath = Path.GetTempPath();
        private string m_lastReport = string.Empty;

        /// <summary>How the joint's dialog is sized: unknown, the default size, sized to its pages, or without dimension chains.</summary>
        public enum GUIDimension { DIMENSION_UNKNOWN, DIMENSION_DEFAULT, DIMENSION_AUTO, eNoDimChain }

        /// <summary>A handler of an event about one object of a database.</summary>
        public delegate void ObjectEventHandler(OpenDatabase db, ObjectId id);

        public static event ObjectEventHandler UpdateFailed;
        public static event ObjectEventHandler QueryFailed;
        public static event ObjectEventHandler BeginUpdate;

        public enum NodeStatus
        {
            None,
            UnitError,
            SuccessCheck,
            FailedCheck,
            CalculationWarning,
            CalculationError,
            OK,
            WARN,
        }

        public UserAutoConstructionObject() { }

        /// <summary>A new joint of the rule on its input objects (each with the point it was picked at), written to the current database; without a unique id it gets a new one.</summary>
        public UserAutoConstructionObject(string runName, List<Tuple<FilerObject, Point3d>> inputs, IFiler parameters, Guid? uniqueId)
            : this(runName, inputs, parameters, uniqueId, null) { }

        public UserAutoConstructionObject(string runName, List<Tuple<FilerObject, Point3d>> inputs, IFiler parameters, Guid? uniqueId, List<Point3d> additionalInputPoints)
        {
            NewRuleTypeRunName = runName;
            Drivers = inputs.Select(i => i.Item1.GetObjectId()).ToList();
            if (parameters != null)
                m_parameters = parameters.GetCopy();
            if (additionalInputPoints != null)
                m_inputPoints.AddRange(additionalInputPoints.Select(p => new Point3d(p)));
            if (uniqueId.HasValue)
                SetUniqueId(uniqueId.Value);
            WriteToDb();
            UpdateDrivenConstruction();
        }

        public ObjectId Id => GetObjectId();
        public string NewRuleTypeRunName { get; set; }
        public bool UseDetailedTorsors { get; set; }
        public string NSAModuleName { get; set; } = string.Empty;
        public string NSAModuleStandard { get; set; } = string.Empty;
        public string NSAModuleInternalName { get; set; } = string.Empty;
        public bool UpdateWhenDriverFeatChanged { get; set; }
        public NodeStatus CheckStatus { get; set; }

        public IEnumerable<FilerObject> InputObjects => Resolve(Drivers).ToList();
        public IEnumerable<FilerObject> CreatedObjects => Resolve(Drivens).ToList();

        /// <summary>The joint's parameters.</summary>
        public IFiler Save() => m_parameters.GetCopy();

        public void Load(IFiler parameters) => m_parameters = parameters.GetCopy();

        public void markChanged() => MarkModified();
        public void markChanged(bool changed)
        {
            if (changed)
                MarkModified();
        }

        /// <summary>Rebuilds the joint on its inputs: tells that the update begins, and that it failed when an input is gone.</summary>
        public void UpdateDrivenConstruction()
        {
            var db = Database?.OpenDatabase;
            BeginUpdate?.Invoke(db, GetObjectId());
            if (InputObjects.Count() < Drivers.Count())
                UpdateFailed?.Invoke(db, GetObjectId());
            else
                Update();
        }

        public IFiler SaveNSAModuleFiler(string moduleKey) => m_moduleData.TryGetValue(moduleKey, out var data) ? data.GetCopy() : new Filer();

        public void LoadNSAModuleFiler(string moduleKey, IFiler data) => m_moduleData[moduleKey] = data.GetCopy();

        public void AddNSAModuleEffort(string standard, string module, Effort effort)
        {
            if (!m_efforts.TryGetValue(module + "@" + standard, out var efforts))
                m_efforts[module + "@" + standard] = efforts = new List<Effort>();
            efforts.Add(effort.GetCopy());
        }

        public void RemoveNSAModuleEfforts(string standard, string module) => m_efforts.Remove(module + "@" + standard);

        public Effort[] GetNSAModuleEfforts(string module, string standard) =>
            m_efforts.TryGetValue(module + "@" + standard, out var efforts) ? efforts.Select(e => e.GetCopy()).ToArray() : new Effort[0];

        /// <summary>The design modules the engine offers for the joint's rule; no module is installed with the stand-in.</summary>
        public void GetAvailableDesignModules(out Dictionary<string, string> modules, out string defaultModule)
        {
            modules = new Dictionary<string, string>();
            defaultModule = string.Empty;
        }

        public void SetOutputReportPath(string path) => m_reportPath = path;

        public string GetLastReportFilename(bool preview) => m_lastReport;

        public NodeStatus CheckJoint(IStressModuleJoint joint, out string report, out string resume) => RunDesign("check", out report, out resume);

        public NodeStatus PresizeJoint(IStressModuleJoint joint, out string report, out string resume) => RunDesign("presize", out report, out resume);

        public void Dispose() { }

        // The joint's property and design pages are the steel engine's own native windows, which the stand-in does not build:
        // it hands out no pages, and the callers show none.

        public bool GetConnectionPages(ref ValueType rule, IStressModuleJoint joint, ref IntPtr[] pages, ref string[] prompts, ref int[][] groups,
            ref string[] groupNames, ref string title, ref GUIDimension dimension)
        {
            pages = new IntPtr[0];
            prompts = new string[0];
            groups = new int[0][];
            groupNames = new string[0];
            return false;
        }

        public void FreeConnectionPages(IntPtr rule) { }

        public void GetConnectionDesignPages(IStressModuleJoint joint, out IntPtr[] pages, out string[] names)
        {
            pages = new IntPtr[0];
            names = new string[0];
        }

        /// <summary>No design module runs here: the report says so and lists the efforts the joint holds for its module; the status is a calculation error.</summary>
        private NodeStatus RunDesign(string what, out string report, out string resume)
        {
            var efforts = GetNSAModuleEfforts(NSAModuleName, NSAModuleStandard);
            resume = $"No joint design module is available to {what} {NewRuleTypeRunName} ({NSAModuleName} {NSAModuleStandard}).";
            report = Path.Combine(m_reportPath, GetUniqueId() + "." + what + ".txt");
            File.WriteAllLines(report, new[] { resume }.Concat(efforts.Select(e => $"{e.LoadCaseName}: F=({e.Fx}, {e.Fy}, {e.Fz}) M=({e.Mx}, {e.My}, {e.Mz})")));
            m_lastReport = report;
            CheckStatus = NodeStatus.CalculationError;
            return CheckStatus;
        }
    }
}
