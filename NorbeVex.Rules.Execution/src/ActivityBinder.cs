/*
 * Passes every activity held in Registry to a pipeline: Load copies the registry into a new
 * ActivityList through the Activities getter and hands it to the pipeline's AddActivity, while
 * Execute does nothing.
 */
using System.Linq;

namespace NorbeVex.Rules.Execution
{
	public class ActivityBinder:IFactDataBinder
	{
		#region Properties

		public BinderMode Mode { get; set; }
		public IActivityRegistry Registry { get; set; }
		/// <summary>
		/// Gets the list of activities
		/// </summary>
		public ActivityList Activities
		{
			get
			{
				return this.Registry.ToList();
			}
		}

		#endregion

		public void Load(IPipeline pipeline,LoadingContext context)
		{
			pipeline.AddActivity(this.Activities,context);
		}
		public void Execute(IPipeline pipeline, ExecutionContext context) {}
	}
}
