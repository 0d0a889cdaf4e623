using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB.Tasks
{
    /// <summary>
    /// A unit of steel model work: its id, the data a worker builds it from, whether it ran, what
    /// it changed and warned of, and the elements whose graphics it already brought up to date.
    /// </summary>
    internal abstract class IASTask : IDisposable
    {
        public Guid Id { get; protected set; } = Guid.NewGuid();
        public bool Executed { get; set; }
        public bool ChangesAppliedToRevit { get; set; }
        public ISet<ElementId> RvtIdsForWhichGraphicsIsAlreadyUpdated { get; set; } = new HashSet<ElementId>();
        public SteelModelChanges ExecChanges { get; set; }
        public MemoryWarningsList ExecWarnings { get; set; }

        /// <summary>The task's data as a worker process receives it.</summary>
        public byte[] BinaryData { get; set; }

        /// <summary>The steel objects the task needs: its targets and what depends on them.</summary>
        public IEnumerable<Guid> Closure { get; set; }

        /// <summary>Runs the task in this process; false when part of it failed.</summary>
        public abstract bool Execute(bool bPropagateASChanges);

        /// <summary>Runs the task now, in place of handing it to a worker.</summary>
        public void ExecuteSync(bool bPropagateASChanges) => Execute(bPropagateASChanges);

        /// <summary>Builds the data a worker process needs to run the task.</summary>
        public abstract void BuildTaskData();

        public abstract string GetInfo();

        /// <summary>What went wrong when the task ran; empty when nothing did.</summary>
        public string GetErrorMessage() => ErrorMessage ?? string.Empty;

        protected string ErrorMessage { get; set; }

        public virtual void Dispose() { }
    }
}
