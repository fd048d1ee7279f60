using System.Collections.Generic;
using NorbeVex.Rules.Utils;
using System.Activities;
using System.Activities.Statements;
using NorbeVex.Rules.Core;
using Variable = System.Activities.Variable;

namespace NorbeVex.Rules.Execution
{
	/// <summary>
	/// Implements interface for IPipeline
	/// </summary>
	public class WFPipeline :NativeActivity, IPipeline,IWFPipeline
	{
		NorbeVex.Rules.Core.WorkingMemory wm;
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

		/// <summary>
		/// WF Activity which is the host for Ruleflow
		/// </summary>
		public Sequence Body=new Sequence();
        #endregion

		List<Variable> vars=new List<Variable>();
		List<RuntimeArgument> args = new List<RuntimeArgument>();
		#region Constructor
		/// <summary>
		/// Initializes a new instance of WF Pipeline object
		/// </summary>
        public WFPipeline()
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
		/// Executes this instance of WFPipeline
		/// </summary>
		public bool Execute(ExecutionContext context)
		{			
			// populate the working memory with data values as binded
			wm = context.WorkingMemory;
            this.Binder.Execute(this, context);
			
			// execute the activities
			this.ExecuteActivities(context);
			// One mapped workflow variable is created per working memory key, typed from its
			// current value, so null values throw here.
			vars.Clear();
			args.Clear();
			foreach(var k in wm.Keys) {
				vars.Add(Variable.Create(k,wm[k].GetType(),VariableModifiers.Mapped));
			}
			foreach(var argin in context.Inputs.Keys) {
				// Every input key must already exist in working memory with a non-null value.
				args.Add(new RuntimeArgument(argin, wm[argin].GetType(), ArgumentDirection.In,true));				
			}
			
			// Variables and arguments are rebuilt on each Execute from the current working memory
			// and inputs.
			WorkflowInvoker.Invoke(this, context.Inputs);
			
			return true;
		}

		
		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			metadata.AddChild(this.Body);
			foreach(var a in this.args) {
				metadata.AddArgument(a);
			}
			foreach(var v in this.vars) {
				metadata.AddVariable(v);
			}
			
			base.CacheMetadata(metadata);
		}
		
		protected override void Execute(NativeActivityContext context)
		{
			foreach(var v in this.vars) {
				// Working memory values are exposed to child activities as execution properties
				// under the variable names.
				context.Properties.Add(v.Name,wm[v.Name]);
			}
			context.ScheduleActivity(this.Body);
		}
		
		private void ExecuteActivities(ExecutionContext context)
		{			
			// Each body entry is the WFActivity wrapper of an added activity.
			foreach (WFActivity a in this.Body.Activities)
			{
				a.PopulateFacts(context);
			}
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
			// Each activity is also wrapped into the workflow body so it runs inside the workflow.
			this.Body.Activities.Add(new WFActivity(activity));
		}

        public IPipeline Clone()
        {
            return null;
        }
	}
}
