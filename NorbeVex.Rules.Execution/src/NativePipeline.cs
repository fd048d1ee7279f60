using System;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using System.Activities.Statements;
using System.Activities;

namespace NorbeVex.Rules.Execution
{
	/// <summary>
	/// Implements interface for IPipeline
	/// </summary>
	public class NativePipeline :IPipeline
	{
		#region Properties
		/// <summary>
		/// Gets or sets RuleFlow
		/// </summary>
		public IRuleFlow RuleFlow
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets Data Binder
		/// </summary>
		public IBinder Binder
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets Ruleset Executor
		/// </summary>
		public IRulesetExecutor RulesetExecutor
		{
			get;
			set;
		}
		/// <summary>
		/// Gets the list of Activities
		/// </summary>
		public ActivityList Activities
		{
			get;
			private set;
		}
		#endregion
		#region Constructor
		/// <summary>
		/// Initializes a new instance of Native Pipeline object
		/// </summary>
        public NativePipeline()
		{
			this.Activities = new ActivityList();
		}
		#endregion
		/// <summary>
		/// Loads the specified context.
		/// </summary>
		/// <param name="context">Loading context</param>
		public void Initialise(LoadingContext context)
		{
			this.Binder.Load(this,context);
		}

		/// <summary>
		/// Executes this instance of NativePipeline
		/// </summary>
		public bool Execute(ExecutionContext context)
		{
			// populate the working memory with data values as binded
			this.Binder.Execute(this,context);
			// execute the activities
			this.ExecuteActivities(context);
			// execute the rules
			this.RulesetExecutor.Execute(context,this.RuleFlow);

			return true;
		}

		private void ExecuteActivities(ExecutionContext context)
		{			
			foreach (var a in this.Activities)
			{
				try
				{
					Timer timer = null;
					// The timer exists only when logging is enabled, and the same flag guards its
					// use below.
					if (context.EnableLogging)
					{
						context.Log.InitialisationTrace("PopulateFacts for  Activity '{0}'", a.Name);
						timer = new Timer();
						timer.Start();
					}
					a.PopulateFacts(context);
					if (context.EnableLogging)
					{
						timer.Stop();
						context.Log.PerformanceTrace(" Activity '{0}' PopulateFacts completed in {1}",a.Name,timer.DurationString);
					}
				}				
				catch(Exception ex)
				{
					if (context.EnableLogging)
                    {
					context.Log.Exception(ex, "while PopulateFacts for {0}",a.Name);
					}
					// Unlike the sandbox, a failing activity stops the whole execution after being
					// logged.
					throw;
				}
			}
		}

        /// <summary>
        /// Cloning is not supported; callers receive null.
        /// </summary>
        public IPipeline Clone()
        {
            return null;
        }

		/// <summary>
		/// Add the activities
		/// </summary>
		/// <param name="lst"></param>
		/// <param name="context"></param>
		public void AddActivity(ActivityList lst,LoadingContext context) 
		{
			foreach(var a in lst) {
				this.AddActivity(a,context);
			}
		}
		
		/// <summary>
		/// Adds the activity.
		/// </summary>
		/// <param name="activity">Activity</param>
		/// <param name="context">Loading context</param>
		public void AddActivity(IRuleActivity activity,LoadingContext context) {
			this.Activities.Add(activity);
		}
	}
}
