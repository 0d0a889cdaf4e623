namespace Autodesk.SteelConnectionsDB.Tasks
{
    internal class TasksQueue
    {
        public bool Any() { return default; }
        public global::Autodesk.SteelConnectionsDB.Tasks.IASTask Peek() { return default; }
        public global::Autodesk.SteelConnectionsDB.Tasks.IASTask Dequeue() { return default; }
        public global::Autodesk.SteelConnectionsDB.Tasks.IASTask GetTaskById(global::System.Guid p0) { return default; }
        public global::Autodesk.SteelConnectionsDB.Tasks.IASTask GetTaskBeforeId(global::System.Guid p0) { return default; }
    }
}
