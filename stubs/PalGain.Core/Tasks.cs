// Stand-in for PalGain.Core.Tasks: the task contract, the stored schedule and the runner that
// the site's start sets going.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PalGain.Core.Tasks
{
    public interface ITask
    {
        void Execute();
    }

    public class ScheduleTask : BaseEntity
    {
        public string Name { get; set; }

        /// <summary>
        /// Assembly-qualified name of the ITask class.
        /// </summary>
        public string Type { get; set; }

        public int Seconds { get; set; }

        public bool Enabled { get; set; }
    }

    public static class TaskRunner
    {
        /// <summary>
        /// Starts each enabled task on a background thread that runs it every Seconds; a task
        /// is built through the engine each time, and its failure is logged and stops no other.
        /// </summary>
        public static void Start(IEnumerable<ScheduleTask> scheduleTasks)
        {
            foreach (var scheduleTask in scheduleTasks.Where(p => p.Enabled).ToList())
            {
                var taskType = System.Type.GetType(scheduleTask.Type, true);
                var period = TimeSpan.FromSeconds(Math.Max(1, scheduleTask.Seconds));
                new Thread(() =>
                {
                    while (true)
                    {
                        Thread.Sleep(period);
                        try
                        {
                            ((ITask)PalGainEngine.Instance.Resolve(taskType)).Execute();
                        }
                        catch (Exception ex)
                        {
                            Console.Error.WriteLine("Task " + scheduleTask.Name + " failed: " + ex);
                        }
                    }
                }) { IsBackground = true, Name = scheduleTask.Name }.Start();
            }
        }
    }
}
