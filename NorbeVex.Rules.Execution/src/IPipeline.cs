/*
 * Declares a pipeline made of a rule flow, a binder and a ruleset executor plus an activity list,
 * built through Initialise and AddActivity with a loading context, run by Execute and copied by
 * Clone.
 */
using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Execution
{
    public interface IPipeline
    {
        IRuleFlow RuleFlow { get; set; }
        IBinder Binder { get; set; }
        IRulesetExecutor RulesetExecutor { get; set; }
        ActivityList Activities { get; }

        void Initialise(LoadingContext context);
        bool Execute(ExecutionContext context);
        void AddActivity(ActivityList lst, LoadingContext context);
        void AddActivity(IRuleActivity activity, LoadingContext context);
        IPipeline Clone();
    }
}
