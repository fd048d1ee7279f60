// Stand-in for the Quartz 1.x API: a plug-in the scheduler factory loads from the "quartz" config
// section (quartz.plugin.NAME.type = "Type, Assembly"), initialised when the scheduler is made.
namespace Quartz.Spi
{
    public interface ISchedulerPlugin
    {
        void Initialize(string pluginName, IScheduler sched);

        void Start();

        void Shutdown();
    }
}
