/*
 * Reads an activity config file and loads IRuleActivity plugins from the DLLs it lists. For each
 * data node, the node's "path" value is joined to the base path given to the constructor and the
 * DLL at that path is loaded. The activities found are logged and merged into one list.
 */
using System.Collections.Generic;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// ActivityConfigFile
    /// </summary>
    public class ActivityConfigFile : ConfigFile
    {
        private string basePath;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityConfigFile"/> class.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="basePathForDlls">The base path for DLLS.</param>
        public ActivityConfigFile(string filename, string basePathForDlls)
            :
            base(filename)
        {
            basePath = basePathForDlls;
        }

        /// <summary>
        /// Gets the activities.
        /// </summary>
        /// <returns></returns>
        public PluginList<IRuleActivity> GetActivities()
        {
            string dllPath = null;
            PluginList<IRuleActivity> plugins = new PluginList<IRuleActivity>();
            PluginList<IRuleActivity> plugin = null;

            foreach (IHierarchicalData node in Data)
            {
                dllPath = FileUtil.Combine(basePath, node["path"]);
                plugin = PluginLoader.LoadPlugins<IRuleActivity>(dllPath, RuleAudit.GlobalLog);

                // A DLL with no matching plugins only logs a warning and adds nothing, and the
                // loop goes on to the next node.
                if (plugin.Count == 0)
                {
                    RuleAudit.GlobalLog.Warning("No plugins found in dll ({0})", dllPath);
                }

                foreach (IRuleActivity item in plugin)
                {
                    RuleAudit.GlobalLog.InitialisationTrace("Found activity {0}", item.Name);
                }

                // Activities from every DLL are appended in file order, and activities that appear
                // in more than one DLL are kept each time.
                plugins.AddRange(plugin);
            }

            return plugins;
        }
    }
}
