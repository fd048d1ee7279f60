/*
 * Builds the folder layout and file-system stores for one sandbox root and fills rule registries
 * from those stores. Initialise derives every path from the root, creates two plugin stores and
 * six config stores, then calls LoadConfigurationFiles. Each private Load method follows the same
 * order: it attaches the global log to the store, creates a fresh registry, builds a loader over
 * the store and registry, runs it, and detaches the log. The loaders and registries are kept as
 * members, so one instance holds the loaded state for its sandbox.
 */
using System;
using System.IO;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using System.Globalization;
using System.Threading;
namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Builds the folder-based stores for one sandbox and loads the registries from them.
    /// </summary>
    public class SandboxConfiguration
    {
        /// <summary>
        /// Captures the culture of the thread that creates the configuration, not of the thread
        /// that later executes.
        /// </summary>
        public CultureInfo CultureInfo = Thread.CurrentThread.CurrentCulture;

        #region Properties
        /// <summary>
        /// Set by Initialise to the root plus "Configs". The activity file path and the
        /// ActivityLoader both build on it.
        /// </summary>
        public string ConfigFolderPath { get; set; }
        public string ServerBinFolderPath { get; set; }
        public string ActivityConfigFile { get; set; }
        

        /// <summary>
        /// All stores stay null until Initialise runs or a caller assigns them. If
        /// LoadConfigurationFiles is called before that, LoadDefaultRulesetConfigs sets Log on a
        /// null store and throws a NullReferenceException.
        /// </summary>
        public IPluginStore RuleMethodStore { get; set; }
        public IPluginStore RuleActionStore { get; set; }
        public IConfigStore DecisionTableColumnConfigStore { get; set; }
        public IConfigStore DefaultRulesetConfigStore { get; set; }
        public IConfigStore DTColumnContextConfigStore { get; set; }
        public IConfigStore VariableContextConfigStore { get; set; }
        public IConfigStore RuleFlowConfigStore { get; set; }
		public IConfigStore SettingsConfigStore { get; set; }
        public bool UseFixedDate { get; set; }
        public DateTime FixedDate { get; set; }

        #endregion

        #region Loaders
        /// <summary>
        /// Each loader is kept after its load, so it lives as long as the configuration that holds
        /// it.
        /// </summary>
        private RuleMethodLoader RuleMethodLoader { get; set; }
        private RuleActionLoader RuleActionLoader { get; set; }
        private RuleFlowConfigLoader RuleFlowConfigLoader { get; set; }
        private RulesetConfigLoader DefaultRulesetConfigLoader { get; set; }
        private SettingsConfigLoader settingsConfigLoader { get; set; }
        private DTColumnContextConfigLoader dTColumnContextConfigLoader { get; set; }
        private VariableContextConfigLoader variableContextConfigLoader { get; set; }
        #endregion

        #region Registries
        /// <summary>
        /// Each Load method assigns a new registry before loading. Running a load again replaces
        /// the earlier entries instead of merging into them.
        /// </summary>
        internal IRuleMethodRegistry RuleMethods { get; set; }
        internal IRuleActionRegistry RuleActions { get; set; }
        internal IRuleFlowConfigRegistry RuleFlowConfigs { get; set; }
        internal IVariableContextConfigRegistry VariableContextConfigs { get; set; }
        internal IDTColumnContextConfigRegistry DTColumnContextConfigs { get; set; }
        internal IRulesetConfigRegistry DefaultRulesetConfigs { get; set; }
        internal ISettingsRegistry Settings { get; set; }
        /// <summary>
        /// The private setter means only LoadActivities in this class can assign it.
        /// </summary>
        internal IActivityRegistry Activities { get; private set; }
        #endregion

        public SandboxConfiguration()
        {
        }

        /// <summary>
        /// FolderPath is the root. For example, "C:\\bin" gives "C:\\bin\\Configs\\DTColumns" and
        /// "C:\\bin\\Contexts\\Variables". The stores must be created before LoadConfigurationFiles
        /// reads them.
        /// </summary>
        public void Initialise(string FolderPath)
        {
            // The unchanged root. The Addins, Configs and Contexts folders below are all resolved
            // against this value.
            ServerBinFolderPath = FolderPath;
            ConfigFolderPath = GetSubFolderPath("Configs", FolderPath);
            // Plain concatenation, so ConfigFolderPath must not end with a separator.
            this.ActivityConfigFile = this.ConfigFolderPath + "\\RuleActivities.config";

            
            // With the root "C:\\bin" this gives "C:\\bin\\Addins\\RuleMethods". Path.Combine
            // keeps the backslash inside the relative name as written.
            RuleMethodStore = new PluginFileSystemStore(GetSubFolderPath("Addins\\RuleMethods", FolderPath));
            RuleActionStore = new PluginFileSystemStore(GetSubFolderPath("Addins\\RuleActions", FolderPath));

            DecisionTableColumnConfigStore = new ConfigFileSystemStore(GetSubFolderPath("Configs\\DTColumns", FolderPath));
            DefaultRulesetConfigStore = new ConfigFileSystemStore(GetSubFolderPath("Configs\\DefaultRS", FolderPath));
            RuleFlowConfigStore = new ConfigFileSystemStore(GetSubFolderPath("Configs\\RuleFlows", FolderPath));
            SettingsConfigStore = new ConfigFileSystemStore(GetSubFolderPath("Configs\\Settings", FolderPath));
            // The Contexts stores share subfolder names with the Configs stores under a different
            // parent. "DTColumns" appears under both, yet each store reads its own folder.
            DTColumnContextConfigStore = new ConfigFileSystemStore(GetSubFolderPath("Contexts\\DTColumns", FolderPath));
            VariableContextConfigStore = new ConfigFileSystemStore(GetSubFolderPath("Contexts\\Variables", FolderPath));

            // The load runs last because it reads DefaultRulesetConfigStore, which is assigned
            // above.
            LoadConfigurationFiles();
        }

        /// <summary>
        /// Only the default ruleset registry is filled here; the other registries stay null until
        /// their loaders run.
        /// </summary>
        public void LoadConfigurationFiles()
        {
            LoadDefaultRulesetConfigs(DefaultRulesetConfigStore);
        }

        private void LoadActivities(string configFile)
        {
            this.Activities = new ActivityRegistry();
            // The loader needs ConfigFolderPath as well as the file, so that path must already be
            // set by Initialise.
            ActivityLoader loader = new ActivityLoader(configFile, this.ConfigFolderPath);
            this.Activities.Add(loader.LoadPlugins());
        }

        /// <summary>
        /// The global log is attached only while loading and detached afterwards, so later store
        /// use does not write to it.
        /// </summary>
        private void LoadRuleMethods(IPluginStore ps)
        {
            // The log is attached before the loader is built and run, so anything the store logs
            // while loading goes to the global session.
            ps.Log = RuleAudit.GlobalLog;
            this.RuleMethods = new RuleMethodRegistry();
            this.RuleMethodLoader = new RuleMethodLoader(ps, RuleMethods);
            this.RuleMethodLoader.LoadPlugins();
            // This line is reached only when LoadPlugins returns. If LoadPlugins throws, the store
            // keeps the global log attached.
            ps.Log = null;
        }

        private void LoadRuleActions(IPluginStore ps)
        {
            ps.Log = RuleAudit.GlobalLog;
            // The loader receives this new registry, so the loader fills it in place.
            this.RuleActions = new RuleActionRegistry();
            this.RuleActionLoader = new RuleActionLoader(ps, RuleActions);
            this.RuleMethodLoader.LoadPlugins();
            ps.Log = null;
        }

        private void LoadDefaultRulesetConfigs(IConfigStore cs)
        {
            // DefaultRulesetConfigStore reaches this method through LoadConfigurationFiles.
            cs.Log = RuleAudit.GlobalLog;
            this.DefaultRulesetConfigs = new RulesetConfigRegistry();
            this.DefaultRulesetConfigLoader = new RulesetConfigLoader(cs, DefaultRulesetConfigs);
            // LoadConfigs fills DefaultRulesetConfigs, the registry created two lines above.
            this.DefaultRulesetConfigLoader.LoadConfigs();
            cs.Log = null;
        }

        private void LoadSettings(IConfigStore cs)
        {
            cs.Log = RuleAudit.GlobalLog;
            this.Settings = new SettingsRegistry();
            this.settingsConfigLoader = new SettingsConfigLoader(cs, Settings);
            this.settingsConfigLoader.LoadConfigs();
            cs.Log = null;
        }

        private void LoadRuleFlowConfigs(IConfigStore cs)
        {
            cs.Log = RuleAudit.GlobalLog;
            this.RuleFlowConfigs = new RuleFlowConfigRegistry();
            this.RuleFlowConfigLoader = new RuleFlowConfigLoader(cs, RuleFlowConfigs);
            this.RuleFlowConfigLoader.LoadConfigs();
            cs.Log = null;
        }

        private void LoadDTColumnContextConfigs(IConfigStore cs)
        {
            cs.Log = RuleAudit.GlobalLog;
            this.DTColumnContextConfigs = new DTColumnContextConfigRegistry();
            this.dTColumnContextConfigLoader = new DTColumnContextConfigLoader(cs, DTColumnContextConfigs);
            this.dTColumnContextConfigLoader.LoadConfigs();
            cs.Log = null;
        }

        private void LoadVariableContextConfigs(IConfigStore cs)
        {
            // The variable context loader merges the configs of all files into one list before
            // registering them in this registry.
            cs.Log = RuleAudit.GlobalLog;
            this.VariableContextConfigs = new VariableContextConfigRegistry();
            this.variableContextConfigLoader = new VariableContextConfigLoader(cs, VariableContextConfigs);
            this.variableContextConfigLoader.LoadConfigs();
            cs.Log = null;
        }

        private string GetSubFolderPath(string subFolderName, string rootFolder)
        {
            // Path.Combine adds a separator only when rootFolder lacks a trailing one. For
            // example, "C:\\bin\\" and "Configs" give "C:\\bin\\Configs".
            return Path.Combine(rootFolder, subFolderName);
        }
    }
}
