/*
 * Declares a runner that executes a rule flow in an execution context and returns a bool.
 */
using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Execution
{
    public interface IRulesetExecutor
    {
        bool Execute(ExecutionContext context, IRuleFlow RuleFlow);
    }
}
