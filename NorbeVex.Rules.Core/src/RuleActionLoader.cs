/*
 * Asks the plugin store for IRuleAction plugins and passes the resulting list to the action
 * registry's Add in one call.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class RuleActionLoader
    {
        IPluginStore actionRepo;
        IRuleActionRegistry RuleActions;

        public RuleActionLoader(IPluginStore ps, IRuleActionRegistry ar)
        {
            actionRepo = ps;
            RuleActions = ar;
        }

        public void LoadPlugins()
        {
            RuleActions.Add(actionRepo.GetPlugins<IRuleAction>());
        }
    }
}
