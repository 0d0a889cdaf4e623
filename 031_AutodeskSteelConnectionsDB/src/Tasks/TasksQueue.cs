using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.SteelConnectionsDB.Tasks
{
    /// <summary>The tasks of a steel model waiting to run, in the order they were queued.</summary>
    internal class TasksQueue
    {
        private readonly List<IASTask> _tasks = new List<IASTask>();

        public bool Any() => _tasks.Count > 0;

        /// <summary>The queued tasks, first to last.</summary>
        internal IEnumerable<IASTask> All => _tasks.ToList();

        public IASTask Peek() => _tasks.FirstOrDefault();

        public IASTask Dequeue()
        {
            var task = _tasks.FirstOrDefault();
            if (task != null)
                _tasks.RemoveAt(0);
            return task;
        }

        public IASTask GetTaskById(Guid taskId) => _tasks.FirstOrDefault(t => t.Id == taskId);

        /// <summary>The task queued just before the one of that id; none for the first one.</summary>
        public IASTask GetTaskBeforeId(Guid taskId)
        {
            int index = _tasks.FindIndex(t => t.Id == taskId);
            return index > 0 ? _tasks[index - 1] : null;
        }
    }
}
