// Stand-in for the visual programming engine: its task scheduler (here only its mode).
namespace Dynamo.Scheduler
{
    public class DynamoScheduler
    {
        public DynamoScheduler(TaskProcessMode processMode)
        {
            ProcessMode = processMode;
        }

        public TaskProcessMode ProcessMode { get; }
    }
}
