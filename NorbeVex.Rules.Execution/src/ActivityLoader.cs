using System.Linq;
using NorbeVex.Rules.Utils;
namespace NorbeVex.Rules.Execution
{
	/// <summary>
	/// Loads the available activities from the configuration
	/// </summary>
	public class ActivityLoader
	{
		#region Properties
		/// <summary>
		/// Gets or sets the Rule Activity configuration file 
		/// </summary>
		string ActivityConfigFile { get; set; }
		/// <summary>
		/// Gets or sets the configuration file path
		/// </summary>
		string ConfigFolderPath { get; set; }
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of Activity Loader object
		/// </summary>
		public ActivityLoader(string configFile,string configFolderPath) {
			// Stored only; the file is read each time LoadPlugins is called.
			this.ActivityConfigFile = configFile;
			this.ConfigFolderPath = configFolderPath;
		}
		#endregion

		/// <summary>
		/// Reads the configuration file on each call and returns the activities it lists.
		/// </summary>
		public PluginList<IRuleActivity> LoadPlugins() {
			ActivityConfigFile xmlConfig = new ActivityConfigFile(this.ActivityConfigFile,this.ConfigFolderPath);
			return xmlConfig.GetActivities();
		}	
	}
}
