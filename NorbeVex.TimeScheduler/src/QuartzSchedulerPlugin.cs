/*
 * Quartz plugin that creates its logger and registers a QuartzJobListener when the scheduler
 * initializes it. Start and Shutdown only log, and they use the logger that Initialize sets.
 */
using Common.Logging;

using Quartz;
using Quartz.Spi;

namespace NorbeVex.TimeScheduler
{
    public class QuartzSchedulerPlugin : ISchedulerPlugin
    {
        private ILog log;
        
        public void Initialize(
            string pluginName,
            IScheduler sched)
        {
            log = LogManager.GetLogger(this.GetType());
            log.Info("NorbeVex quartz plugin Initialized!");
            log.Info("\t\tAdding job listeners");

            // add job listener
            sched.AddJobListener(new QuartzJobListener());
        }

        public void Start()
        {
            log.Info("NorbeVex quartz plugin started!");
        }

        public void Shutdown()
        {
            log.Info("NorbeVex quartz plugin stopped!");
        }
    }
}
