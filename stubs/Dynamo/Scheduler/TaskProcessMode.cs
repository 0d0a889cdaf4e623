// Stand-in for the visual programming engine: whether its scheduler runs tasks as they come or in the background.
namespace Dynamo.Scheduler
{
    public enum TaskProcessMode { Asynchronous, Synchronous }
}
