// Stand-in for the Quartz 1.x API: the standard factory, which hands every caller the one
// scheduler of the process, made on first use with the plug-ins that the "quartz" config section
// (a NameValueSectionHandler) names under quartz.plugin.NAME.type.
namespace Quartz.Impl
{
    using System;
    using System.Collections.Specialized;
    using System.Configuration;

    using Quartz.Spi;

    public class StdSchedulerFactory : ISchedulerFactory
    {
        private const string PluginPrefix = "quartz.plugin.";

        private const string TypeSuffix = ".type";

        private static readonly object Sync = new object();

        private static StdScheduler scheduler;

        public IScheduler GetScheduler()
        {
            lock (Sync)
            {
                if (scheduler == null || scheduler.IsShutdown)
                {
                    scheduler = new StdScheduler();
                    var properties = ConfigurationManager.GetSection("quartz") as NameValueCollection;
                    if (properties != null)
                    {
                        foreach (string key in properties.AllKeys)
                        {
                            if (key.StartsWith(PluginPrefix, StringComparison.Ordinal) && key.EndsWith(TypeSuffix, StringComparison.Ordinal))
                            {
                                string name = key.Substring(PluginPrefix.Length, key.Length - PluginPrefix.Length - TypeSuffix.Length);
                                var plugin = (ISchedulerPlugin)Activator.CreateInstance(Type.GetType(properties[key], true));
                                plugin.Initialize(name, scheduler);
                                scheduler.AddPlugin(plugin);
                            }
                        }
                    }
                }

                return scheduler;
            }
        }
    }
}
