namespace Autodesk.SteelConnectionsDB.Tasks
{
    internal class DelayedTaskExecutionTimer
    {
        public DelayedTaskExecutionTimer() { }
        public DelayedTaskExecutionTimer(int p0) { }
        public bool Process() { return default; }
        public void Reset() { }
    }
}
