using System.Activities;
using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Wraps another rule activity as a workflow activity, forwarding fact registration and
    /// population to the wrapped instance.
    /// </summary>
    public class WFActivity : NativeActivity, IRuleActivity
    {
        private IRuleActivity activity;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the execution context.
        /// </summary>
        /// <value>The execution context.</value>
        protected ExecutionContext ExecutionContext { get; set; }


        /// <summary>
        /// Gets or sets the loading context.
        /// </summary>
        /// <value>The loading context.</value>
        protected LoadingContext LoadingContext { get; set; }

        /// <summary>
        /// Registers the supported facts.
        /// </summary>
        /// <param name="context">The context.</param>
        public void RegisterSupportedFacts(LoadingContext context)
        {
            this.LoadingContext = context;
            // The wrapped activity must be non-null, because every forwarding call dereferences
            // it.
            this.activity.RegisterSupportedFacts(context);
        }

        /// <summary>
        /// Populates the facts.
        /// </summary>
        /// <param name="context">The context.</param>
        public void PopulateFacts(ExecutionContext context)
        {
            this.ExecutionContext = context;
            this.activity.PopulateFacts(context);
        }

        /// <summary>
        /// Reloads this instance.
        /// </summary>
        public void Reload()
        {
            // Re-registers with the stored loading context, which is null unless
            // RegisterSupportedFacts ran first.
            RegisterSupportedFacts(LoadingContext);
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <returns></returns>
        public IRuleActivity CreateInstance()
        {
            // Always returns null, so callers cannot get a fresh instance from this wrapper.
            return null;
        }

        protected override void Execute(NativeActivityContext context)
        {
        }

        public WFActivity(IRuleActivity activity)
        {
            this.activity = activity;
        }

        /// <summary>
        /// Not forwarded to the wrapped activity, so registering facts through this entry point
        /// registers nothing.
        /// </summary>
        public void RegisterFacts(IVariableRegistry variableRegistry)
        {
        }
    }
}
